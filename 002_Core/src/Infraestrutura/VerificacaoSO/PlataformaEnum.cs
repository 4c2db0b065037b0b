/*
 * Mobile platforms for the operating-system check: Android is 0, iOS is 1.
 */
namespace Core.Infraestrutura.VerificacaoSO
{
    public enum PlataformaEnum
    {
        Android,
        iOS,
    }
}
