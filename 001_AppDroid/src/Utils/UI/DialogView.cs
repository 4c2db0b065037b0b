/*
 * Shows a dialog for a DialogViewState from an activity and returns, asynchronously, the
 * DialogButtonViewState produced by the fragment's AguardarAcaoDoUsuario.
 */
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using App.Droid.Utils.Lifecycle;
using Core.Infraestrutura.UI;

namespace App.Droid.Utils.UI
{
    public class DialogView : IDialogView
    {
        private readonly AppCompatActivity _activity;

        public DialogView(AppCompatActivity activity)
        {
            _activity = activity;
        }

        public async Task<DialogButtonViewState> Show(DialogViewState viewState)
        {
            // Both checks turn a screen that cannot show a fragment into
            // OperationCanceledException, so callers see a cancelled task instead of a dialog.
            // Only the Started and Resumed lifecycle states pass.
            if (_activity.TelaNaoEstaAtiva()) throw new OperationCanceledException();

            if (_activity.Lifecycle.CurrentState != AndroidX.Lifecycle.Lifecycle.State.Resumed &&
                _activity.Lifecycle.CurrentState != AndroidX.Lifecycle.Lifecycle.State.Started)
            {
                throw new OperationCanceledException();
            }

            // The state is stored on the activity's AlertDialogViewModel before the fragment is
            // presented.
            _activity.ObterViewModel<AlertDialogViewModel>().DialogViewState = viewState;

            var dialogFragment = AlertDialogFragment.Apresentar(_activity.SupportFragmentManager,
                viewState
            );
            var viewStateDialogPositive = await dialogFragment.AguardarAcaoDoUsuario();
            return viewStateDialogPositive;
        }
    }
}
