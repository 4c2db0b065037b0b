/*
 * Activity extension helpers for the UI layer. They run work on a BackgroundWorker behind a
 * progress dialog and a screen-on wake lock, and insert and remove inline validation messages.
 * They also check whether an activity is finishing or destroyed, show an error alert, and send the
 * user back to LaunchScreen when no company is logged in. MostrarErroValidacao tags its messages
 * with ERRO_VALIDACAO, and LimparErrosValidacao removes views by that same tag. CustomDialog.Show
 * calls TelaNaoEstaAtiva before showing.
 */
using System;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Utils.UI;
using AndroidX.Core.View;
using Core;
using Core.Infraestrutura;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Extensions;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;
using Xamarin.Essentials;

namespace App.Droid.Utils {
    public static class ActivityExtension {
        /// <summary>
        /// The tag is set on each inserted error TextView and is how LimparErrosValidacao finds
        /// them again.
        /// </summary>
        private const string ERRO_VALIDACAO = "ERRO_VALIDACAO";
        /// <summary>
        /// The dialog is shown and the lock taken before the worker starts. On completion the lock
        /// is released and the dialog dismissed and disposed, and then workerCompletedHandler is
        /// called, so it must not be null. RunWorkerCompleted is raised through the
        /// SynchronizationContext that is current when RunWorkerAsync is called.
        /// </summary>
        public static void ExecutarBackground(this Activity activity, string mensagem, DoWorkEventHandler doWorkHandler, RunWorkerCompletedEventHandler workerCompletedHandler) {
            CustomDialog dialog = new CustomDialog(activity, TipoDialog.Progresso, null, mensagem);
            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();
            #pragma warning disable CS0618 // Type or member is obsolete
            // Full plus OnAfterRelease keeps the screen bright during the work and pokes the user
            // activity timer on release.
            var pm = (PowerManager)activity.GetSystemService(Context.PowerService);
            PowerManager.WakeLock wl = pm.NewWakeLock(WakeLockFlags.Full | WakeLockFlags.OnAfterRelease, "DoNotDimScreen");
            #pragma warning restore CS0618 // Type or member is obsolete
            try {
                // A failed Acquire is only logged, and the work still runs without the lock.
                wl.Acquire();
            } catch (Exception ex) {
                DevLogGateway.LogarErro(ex);
            }

            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += doWorkHandler;
            bw.RunWorkerCompleted += delegate (object sender, RunWorkerCompletedEventArgs ev) {
                try {
                    // Release runs only while the lock is held (a failed Acquire leaves it unheld),
                    // so Dismiss is not skipped; Dispose in finally still runs.
                    if (wl.IsHeld)
                        wl.Release();
                    dialog.Dismiss();
                } catch (System.Exception ex) {
                    DevLogGateway.LogarErro(ex);
                } finally {
                    dialog.Dispose();
                }
                // This runs after cleanup, even when cleanup threw, and by then the dialog is
                // already disposed.
                workerCompletedHandler(sender, ev);
            };
            bw.RunWorkerAsync();
        }

        /// <summary>
        /// Walks up through LinearLayout parents until a vertical one is found, then inserts the
        /// message just below the child on that path. Example: an EditText in a horizontal row
        /// inside a vertical form. The first pass moves campo to the row, and the second inserts
        /// the message after the row. If a parent is not a LinearLayout, nothing is added.
        /// </summary>
        public static void MostrarErroValidacao(this Activity activity, View campo, ErroValidacao erro) {
            var textView = new TextView(activity);
            textView.SetPadding(0, 0, 0, 20);
            textView.Text = erro.Erro;
            textView.Tag = ERRO_VALIDACAO;
            while (true) {
                var anterior = campo.Parent as LinearLayout;
                if (anterior is null) {
                    break;
                } else if (anterior.Orientation == Orientation.Vertical) {
                    var indice = anterior.IndexOfChild(campo);
                    anterior.AddView(textView, indice + 1);
                    return;
                } else {
                    campo = anterior;
                }
            }
        }

        public static void LimparErrosValidacao(this Activity activity) {
            // Each pass searches from the content root for the first tagged view and removes it,
            // repeating until none is found.
            var root = activity.FindViewById<View>(global::Android.Resource.Id.Content);
            View textView = null;
            do {
                textView = root.FindViewWithTag(ERRO_VALIDACAO);
                if (textView is not null) {
                    (textView.Parent as ViewGroup).RemoveView(textView);
                }
            } while (textView is not null);
        }

        /// <summary>
        /// Returns true and logs the current activity when this one is finishing or destroyed.
        /// Finishing is tested first, so an activity in both states logs only the first message.
        /// </summary>
        public static bool TelaNaoEstaAtiva(this Activity activity) {
            if (activity.TelaFoiFinalizada()) {
                var mensagem = "A activity \"{0}\" já foi finalizada. A activity  \"{1}\" está ativa.";
                DevLogGateway.LogarErro(new FalhaInesperadaException(
                    string.Format(mensagem, activity?.GetType()?.Name, App.ActivityAtual?.GetType()?.Name)
                ));
                return true;
            }
            if (activity.TelaFoiDestruida()) {
                var mensagem = "A activity \"{0}\" já foi destruída. A activity  \"{1}\" está ativa.";
                DevLogGateway.LogarErro(new FalhaInesperadaException(
                    string.Format(mensagem, activity?.GetType()?.Name, App.ActivityAtual?.GetType()?.Name)
                ));
                return true;
            }
            return false;
        }
        static bool TelaFoiFinalizada(this Activity activity) {
            return activity.IsFinishing;
        }

        static bool TelaFoiDestruida(this Activity activity) {
#pragma warning disable CA1416
            // IsDestroyed exists only from API 17, so older devices report not destroyed.
            return Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1 && activity.IsDestroyed;
#pragma warning restore CA1416
        }

        public static void MostrarMensagemErro(this Activity activity, string mensagem) {
            var strErro = activity.Resources.GetString(Resource.String.erro);
            // The result of ExibirMensagem is handed to TaskExceptions.TentarExecutar rather than
            // awaited here.
            TaskExceptions.TentarExecutar(AlertViewFactory.Make().ExibirMensagem(strErro, mensagem, "OK", null, null));
        }

        /// <summary>
        /// CadastroConta always passes. Any other activity whose EmpresaLogada ID is 0 restarts the
        /// app and returns false, so the caller should stop its setup.
        /// </summary>
        public static bool VerificarSessao(this Activity activity) {
            if(activity is Usuarios.CadastroConta)
                return true;
            if (Sessao.sessao.EmpresaLogada.ID == 0) {
                activity.ReiniciarApp();
                return false;
            }
            return true;
        }

        /// <summary>
        /// ClearTop removes activities above an existing LaunchScreen in the task, and this
        /// activity is then finished so it does not stay in the back stack.
        /// </summary>
        public static void ReiniciarApp(this Activity activity) {
            Intent intent = new Intent(activity, typeof(LaunchScreen));
            intent.AddFlags(ActivityFlags.ClearTop);
            activity.StartActivity(intent);
            activity.Finish();
        }

        public static string ObterStringDoResource(this Activity activity, int idResource) {
            return activity.Resources.GetString(idResource);
        }
    }
}
