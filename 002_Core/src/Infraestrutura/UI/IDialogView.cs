/*
 * Shows a dialog from its view state and returns the chosen button's state.
 */
using System.Threading.Tasks;

namespace Core.Infraestrutura.UI
{
    public interface IDialogView
    {
        Task<DialogButtonViewState> Show(DialogViewState viewState);
    }
}
