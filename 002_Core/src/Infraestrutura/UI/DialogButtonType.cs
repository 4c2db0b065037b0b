/*
 * Names the positive and negative buttons of a dialog.
 */
using Core.Infraestrutura;

namespace Core.Infraestrutura.UI
{
    public enum DialogButtonType
    {
        Positivo,
        Negativo
    }
}
