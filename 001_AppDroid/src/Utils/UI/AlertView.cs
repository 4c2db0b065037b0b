/*
 * Shows modal Android alert dialogs on App.ActivityAtual and returns the user's choice as a Task,
 * as the IAlertView implementation. Each public call stores button colors in fields and builds a
 * dialog whose buttons complete a TaskCompletionSource. It then hands the colors to an
 * OnShowListener, which paints the buttons once the dialog is visible. The dialog cannot be
 * dismissed with back or an outside touch, so the task completes only through a button.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Core.Infraestrutura.UI;
using System.Threading.Tasks;

namespace App.Droid.Utils.UI
{
    public class AlertView : IAlertView
    {
        /// <summary>
        /// Black is used whenever a caller passes no color.
        /// </summary>
        private Color _corPadraoTextoBotao = Color.Black;
        private Color _corTextoBotaoAfirmativo;
        private Color _corTextoBotaoNegativo;

        public Task ExibirMensagem(string titulo, string descricao, string textoBotao, string corTextoBotao = null,
            object view = null)
        {
            _corTextoBotaoAfirmativo = ObterCorTextoBotao(corTextoBotao);
            // The returned task completes when the single button is pressed; its true result is
            // not exposed.
            return ExibirAlertDialog(titulo, descricao, textoBotao, view: view).Task;
        }

        public Task<bool> ExibirPergunta(string titulo, string descricao, string textoAfirmativo,
            string textoNegativo, string corTextoAfirmativo = null, string corTextoNegativo = null)
        {
            _corTextoBotaoAfirmativo = ObterCorTextoBotao(corTextoAfirmativo);
            _corTextoBotaoNegativo = ObterCorTextoBotao(corTextoNegativo);
            // The result is true for the affirmative button and false for the negative one.
            return ExibirAlertDialog(titulo, descricao, textoAfirmativo, textoNegativo).Task;
        }

        private Color ObterCorTextoBotao(string corTextoBotao = null)
        {
            if (corTextoBotao == null) return _corPadraoTextoBotao;

            // Accepts the formats Color.ParseColor understands, such as "#RRGGBB" or "#AARRGGBB".
            // An unrecognized string throws here, before any dialog is built.
            return Color.ParseColor(corTextoBotao);
        }

        private TaskCompletionSource<bool> ExibirAlertDialog(string titulo, string descricao, string textoAfirmativo,
            string textoNegativo = null, object view = null)
        {
            var builder = CriarAlertDialogBuilder(titulo, descricao, view);
            var taskCompletionSource = ConfigurarBotoesAlertDialogBuilder(builder, textoAfirmativo, textoNegativo);

            AlertDialog alertDialog = CriarAlertDialogNaoCancelavel(builder);
            // The colors are copied into the listener now, so a later call that changes the fields
            // does not repaint this dialog.
            alertDialog.SetOnShowListener(
                new OnShowListener(alertDialog, _corTextoBotaoAfirmativo, _corTextoBotaoNegativo));
            alertDialog.Show();

            return taskCompletionSource;
        }

        private AlertDialog.Builder CriarAlertDialogBuilder(string titulo, string descricao, object view = null)
        {
            var builder = new AlertDialog.Builder(App.ActivityAtual);

            // A null or empty description leaves only a title; otherwise both message and title
            // are set.
            if (string.IsNullOrEmpty(descricao))
                builder.SetTitle(titulo);
            else
                builder.SetMessage(descricao).SetTitle(titulo);

            // Only an Android View is set as the dialog content; any other object is ignored.
            if (view is View v)
                builder.SetView(v);

            return builder;
        }

        private TaskCompletionSource<bool> ConfigurarBotoesAlertDialogBuilder(AlertDialog.Builder builder,
            string textoAfirmativo, string textoNegativo)
        {
            var taskCompletionSource =
                new TaskCompletionSource<bool>();
            builder.SetPositiveButton(textoAfirmativo, (sender, args) => { taskCompletionSource.SetResult(true); });

            // Without a negative text the dialog has just the positive button, which is how
            // ExibirMensagem builds it.
            if (textoNegativo != null)
                builder.SetNegativeButton(textoNegativo, (sender, args) => { taskCompletionSource.SetResult(false); });

            return taskCompletionSource;
        }

        private AlertDialog CriarAlertDialogNaoCancelavel(AlertDialog.Builder builder)
        {
            var alertDialog = builder.Create();
            alertDialog.SetCancelable(false);
            alertDialog.SetCanceledOnTouchOutside(false);
            return alertDialog;
        }

        private class OnShowListener : Java.Lang.Object, IDialogInterfaceOnShowListener
        {
            private readonly AlertDialog _alertDialog;
            private readonly Color _corTextoBotaoAfirmativo;
            private readonly Color _corTextoBotaoNegativo;

            public OnShowListener(AlertDialog alertDialog, Color corTextoBotaoAfirmativo, Color corTextoBotaoNegativo)
            {
                _alertDialog = alertDialog;
                _corTextoBotaoAfirmativo = corTextoBotaoAfirmativo;
                _corTextoBotaoNegativo = corTextoBotaoNegativo;
            }

            public void OnShow(IDialogInterface a)
            {
                // Buttons exist only after the dialog is shown, which is why the colors are
                // applied here. GetButton gives null for a button the dialog lacks, such as the
                // negative one in a message, and the null checks skip it.
                _alertDialog?.GetButton((int) Android.Content.DialogButtonType.Positive)
                    ?.SetTextColor(_corTextoBotaoAfirmativo);
                _alertDialog?.GetButton((int) Android.Content.DialogButtonType.Negative)?.SetTextColor(_corTextoBotaoNegativo);
            }
        }
    }
}
