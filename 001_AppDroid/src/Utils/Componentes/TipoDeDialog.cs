/*
 * Two dialog kinds, buttons or progress; Botao is the zero default.
 */
namespace App.Droid.Utils.Componentes
{
    public enum TipoDeDialog
    {
        Botao,
        Progresso
    }
}
