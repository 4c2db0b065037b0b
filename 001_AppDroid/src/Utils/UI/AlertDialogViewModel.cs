/*
 * Holds, inside an AndroidX ViewModel, the DialogViewState that describes an alert dialog. The
 * parameterless constructor fills in a placeholder title, a placeholder message and a single
 * positive Ok button.
 */
using AndroidX.Lifecycle;
using Core.Infraestrutura.UI;

namespace App.Droid.Utils.UI
{
    public class AlertDialogViewModel : ViewModel
    {
        public AlertDialogViewModel() : this(
            dialogViewState: new DialogViewState("Titulo", "Mensagem",
                new DialogButtonViewState("Ok", DialogButtonType.Positivo)))
        {
        }

        public AlertDialogViewModel(DialogViewState dialogViewState)
        {
            DialogViewState = dialogViewState;
        }

        /// <summary>
        /// The property is settable, so callers can replace the described dialog after creation.
        /// </summary>
        public DialogViewState DialogViewState { get; set; }
    }
}
