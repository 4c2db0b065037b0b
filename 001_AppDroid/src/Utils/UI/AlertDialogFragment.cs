/*
 * Shows an AlertDialog whose title, message and up to two buttons come from the DialogViewState of
 * an AlertDialogViewModel fetched from the hosting activity, and exposes the user's choice as an
 * awaitable task. OnCreateDialog reads the view model, checks it and fills the builder. A button
 * click completes the pending TaskCompletionSource with that button's view state, while cancel or
 * dismiss cancels it. Callers show the fragment with Apresentar, then await AguardarAcaoDoUsuario,
 * which puts in a fresh completion source after each wait that returns a result.
 */
#nullable enable
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Utils.Lifecycle;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Core.Infraestrutura.UI;
using AlertDialog = AndroidX.AppCompat.App.AlertDialog;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Droid.Utils.UI
{
    /// <summary>
    /// Como usar:
    ///  - var fragmentDoAlerta = AlertDialogFragment.Apresentar(SupportFragmentManager, viewState o seu viewmodel java);
    ///
    ///  - await fragmentDoAlerta.AguardarAcaoDoUsuario(), após isso dá um fragmentDoAlerta.Dismiss() se precisar.
    ///
    ///  - KISS!
    /// </summary>
    public class AlertDialogFragment : DialogFragment
    {
        public const string FragmentTag = "AlertDialogFragment";

        /// <summary>
        /// Pending user choice. It is completed once by a button click or cancelled by OnCancel or
        /// OnDismiss, and it is replaced after each completed wait so the same fragment can be
        /// awaited again.
        /// </summary>
        private TaskCompletionSource<DialogButtonViewState> _cicloDeVidaDoAlerta;

        private AlertDialogViewModel _viewModel;

        public AlertDialogFragment()
        {
            _cicloDeVidaDoAlerta = new TaskCompletionSource<DialogButtonViewState>();
        }

        public override void OnCancel(IDialogInterface? dialog)
        {
            // Cancelling makes a pending await of AguardarAcaoDoUsuario throw
            // TaskCanceledException instead of returning a button.
            _cicloDeVidaDoAlerta.TrySetCanceled();
            base.OnCancel(dialog);
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            _viewModel = Activity.ObterViewModel<AlertDialogViewModel>();

            // Must run before the Atribuir steps, which all dereference DialogViewState.
            ValidarOnCreateDialog();

            var alertDialogBuilder = new AlertDialog.Builder(Activity!);

            AtribuirTitulo(alertDialogBuilder);
            AtribuirMensagem(alertDialogBuilder);
            AtribuirBotaoPositivo(alertDialogBuilder);
            AtribuirBotaoNegativo(alertDialogBuilder);

            return alertDialogBuilder.Create();
        }

        private void AtribuirBotaoPositivo(AlertDialog.Builder builder)
        {
            if (_viewModel.DialogViewState.BotaoPositivo is not null)
            {
                builder.SetPositiveButton(
                    _viewModel.DialogViewState.BotaoPositivo.Texto,
                    NotificarIntencaoPositiva);
            }
        }

        private void AtribuirBotaoNegativo(AlertDialog.Builder builder)
        {
            if (_viewModel.DialogViewState.BotaoNegativo is not null)
            {
                builder.SetNegativeButton(
                    _viewModel.DialogViewState.BotaoNegativo.Texto,
                    NotificarIntencaoNegativa);
            }
        }

        private void AtribuirMensagem(AlertDialog.Builder builder)
        {
            // Blank or whitespace text is skipped. For example, a Mensagem of "  " leaves the
            // dialog with no message area.
            if (!string.IsNullOrWhiteSpace(_viewModel.DialogViewState.Mensagem))
            {
                builder.SetMessage(_viewModel.DialogViewState.Mensagem);
            }
        }

        private void AtribuirTitulo(AlertDialog.Builder builder)
        {
            if (!string.IsNullOrWhiteSpace(_viewModel.DialogViewState.Titulo))
            {
                builder.SetTitle(_viewModel.DialogViewState.Titulo);
            }
        }

        public override void OnDismiss(IDialogInterface dialog)
        {
            // If a button was clicked first, the source is already completed and TrySetCanceled
            // leaves that result in place. Otherwise an awaiting caller sees a cancelled task.
            _cicloDeVidaDoAlerta.TrySetCanceled();
            base.OnDismiss(dialog);
        }

        public async Task<DialogButtonViewState?> AguardarAcaoDoUsuario()
        {
            var result = await _cicloDeVidaDoAlerta.Task;

            // The reset runs only when the task completed with a result. A cancelled task throws
            // out of the await, and the cancelled source stays in place.
            PrepararCicloDeVidaDoAlertaParaOProximoEvento();

            return result;
        }

        private void NotificarIntencaoNegativa(object? sender, DialogClickEventArgs e)
        {
            // Completes the wait with the same BotaoNegativo object held in DialogViewState, so
            // callers can compare the result against the view state's buttons.
            _cicloDeVidaDoAlerta.SetResult(_viewModel.DialogViewState!.BotaoNegativo!);
        }

        private void NotificarIntencaoPositiva(object? sender, DialogClickEventArgs e)
        {
            _cicloDeVidaDoAlerta.SetResult(_viewModel.DialogViewState!.BotaoPositivo!);
        }

        private void PrepararCicloDeVidaDoAlertaParaOProximoEvento()
        {
            _cicloDeVidaDoAlerta = new TaskCompletionSource<DialogButtonViewState>();
        }

        private void ValidarOnCreateDialog()
        {
            if (Activity == null)
            {
                throw new InvalidOperationException("Activity não pode ser null ao criar o AlertDialogFragment");
            }

            if (_viewModel.DialogViewState is null)
            {
                throw new InvalidOperationException(
                    "AlertDialogFragment precisa de um DialogViewState não nulo.");
            }
        }

        public static AlertDialogFragment Apresentar(FragmentManager fragmentManager,
            DialogViewState viewState)
        {
            var fragment = new AlertDialogFragment();

            // Show commits the fragment transaction under FragmentTag. The dialog itself is built
            // later, in OnCreateDialog.
            fragment.Show(fragmentManager, FragmentTag);

            return fragment;
        }
    }
}
