/*
 * Describes a dialog button's text and type as an immutable value. Copiar returns a new instance
 * in which only non-null arguments replace the current values, so null never clears Texto.
 */
namespace Core.Infraestrutura.UI
{
    public class DialogButtonViewState
    {
        public DialogButtonViewState(string texto, DialogButtonType tipo)
        {
            Texto = texto;
            Tipo = tipo;
        }

        public string Texto { get; }
        public DialogButtonType Tipo { get; }

        public DialogButtonViewState Copiar(string texto = null, DialogButtonType? tipo = null)
            => new DialogButtonViewState(texto ?? Texto, tipo ?? Tipo);
    }
}
