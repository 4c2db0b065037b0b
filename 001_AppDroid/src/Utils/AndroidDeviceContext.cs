/*
 * Android device context that dispatches work to the thread pool or the UI thread and implements
 * ISynchronizeInvoke on top of DeviceContextAsyncResult. It drives one tracked progress dialog and
 * a screen-on wake lock, and reports memory and bitmap sizes in KiB. It also exposes version
 * strings, keeps sandbox flags in the private "Config" preferences and forwards events and errors
 * to Sentry. _dialog and _wl are shared state: IniciarDialogProgresso creates both, the Atualizar
 * methods touch only the dialog, and FecharDialogProgresso releases and clears both.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using App.Droid.Utils.UI;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using Sentry;
using Xamarin.Essentials;

namespace App.Droid.Utils {

    public class AndroidDeviceContext : IDeviceContext, ISynchronizeInvoke {
        readonly Context _context;
        /// <summary>
        /// This is null when no tracked progress dialog is open, and the Atualizar methods then do
        /// nothing.
        /// </summary>
        CustomDialog _dialog;
        Android.OS.PowerManager.WakeLock _wl;
        #pragma warning disable CS0618 // Type or member is obsolete

        /// <summary>
        /// RunOnMainThread casts this context to Activity, and CustomDialog shows only for an
        /// Activity, so pass an Activity here.
        /// </summary>
        public AndroidDeviceContext(Context context) {
            this._context = context;
        }

        public void RunOnBackgroundThread(Action action) {
            System.Threading.ThreadPool.QueueUserWorkItem(o => action());
        }

        public void RunOnMainThread(Action action) {
            ((Activity)_context).RunOnUiThread(action);
        }

        /// <summary>
        /// This is always true, so ISynchronizeInvoke callers route every call through BeginInvoke
        /// or Invoke.
        /// </summary>
        public bool InvokeRequired {
            get {
                return true;
            }
        }

        public IAsyncResult BeginInvoke(Delegate method, object[] args) {
            return new DeviceContextAsyncResult(this, method, args);
        }

        /// <summary>
        /// Blocks on the wait handle and closes it in finally. A captured exception is rethrown
        /// wrapped, with the original as InnerException; otherwise ReturnValue is returned. The
        /// argument must be a DeviceContextAsyncResult.
        /// </summary>
        public object EndInvoke(IAsyncResult result) {
            DeviceContextAsyncResult deviceContextAsyncResult = (DeviceContextAsyncResult)result;

            try {
                deviceContextAsyncResult.AsyncWaitHandle.WaitOne();
            } finally {
                deviceContextAsyncResult.AsyncWaitHandle.Close();
            }

            if (deviceContextAsyncResult.ExceptionThrown != null) {
                throw new Exception("Error during IDeviceContext.BeginInvoke", deviceContextAsyncResult.ExceptionThrown);
            }

            return deviceContextAsyncResult.ReturnValue;
        }

        /// <summary>
        /// This is the synchronous form: it builds the same result object and blocks in EndInvoke.
        /// </summary>
        public object Invoke(Delegate method, object[] args) {
            var result = new DeviceContextAsyncResult(this, method, args);
            return EndInvoke(result);
        }

        public void IniciarDialogProgresso(string titulo, string mensagem) {
            // Closing first keeps at most one tracked dialog and lock. A failed Acquire is
            // swallowed, but _wl is still kept, so FecharDialogProgresso still tries Release.
            FecharDialogProgresso();
            _dialog = new CustomDialog(_context, TipoDialog.Progresso, titulo, mensagem);
            _dialog.Show();
            PowerManager pm = (PowerManager)_context.GetSystemService(Context.PowerService);
            _wl = pm.NewWakeLock(WakeLockFlags.Full | WakeLockFlags.OnAfterRelease, "DoNotDimScreen");
            try {
                _wl.Acquire();
            } catch (Exception ex) {
                
            }            
        }

        /// <summary>
        /// This dialog lives in DialogUtil, not in _dialog, so it is closed by
        /// NovoFecharDialogProgressoAsync and is not reached by the Atualizar methods.
        /// </summary>
        public void NovoIniciarDialogProgresso(string titulo, string mensagem) {
            DialogUtil.ExibirDialogComProgresso(_context, titulo, mensagem);
        }

        /// <summary>
        /// SetProgressBar truncates progresso to int, so 42.9 becomes 42. The value is measured
        /// against the maximum set by AtualizarProgressoFinalDialog.
        /// </summary>
        public void AtualizarDialogProgresso(string mensagem, bool indeterminado, float progresso) {
            if (_dialog != null) {
                _dialog.BarraDeProgressoIndeterminada = indeterminado;
                _dialog.AlterarMensagem(mensagem);
                if (!indeterminado) {
                    _dialog.SetProgressBar(progresso);
                }
            }
        }
        
        public void AtualizarProgressoFinalDialog(int progressoFinal) {
            if (_dialog != null)
                _dialog.SetProgressoMaximo(progressoFinal);
        }

        /// <summary>
        /// Failures in Dismiss and Release are ignored, while Dispose and the nulling run in
        /// finally blocks. With nothing open, the method does nothing.
        /// </summary>
        public void FecharDialogProgresso() {
            if (_dialog != null) {
                try {
                    _dialog.Dismiss();
                }catch(Exception ex) {

                }finally {
                    _dialog.Dispose();
                    _dialog = null;
                } 
            }
            if (_wl != null) {
                try {
                    _wl.Release();
                } catch(Exception ex) {

                }finally {
                    _wl = null;
                }
            }
        }

        public async Task FecharDialogProgressoAsync() {
            FecharDialogProgresso();
            // Runs synchronously and returns an already completed task.
            await Task.FromResult(true);
        }

        public async Task NovoFecharDialogProgressoAsync() { 
            DialogUtil.EncerrarDialog();
            await Task.FromResult(true);

        }

        public int CalcularMemoriaAplicativo() {
            // Converts bytes to KiB, dividing before the int cast, so 268435456 gives 262144.
            return ((int)(Java.Lang.Runtime.GetRuntime().MaxMemory() / 1024));
        }

        public IDisposable GerarBitmap(string base64, int altura, int largura) {
            // Invalid base64 makes FromBase64String throw FormatException. The stream is disposed
            // after decoding, and the caller owns the returned bitmap.
            using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64))) {
                return BitmapHelper.decodeSampledBitmapStream(ms, altura, largura);
            }
        }

        public int CalcularTamanhoBitmap(IDisposable bitmap) {
            var android = bitmap as Bitmap;
            // The argument must be an Android Bitmap. The size is row stride times height, in KiB:
            // a 1080x1920 ARGB_8888 bitmap has 4320 row bytes, and 4320*1920/1024 = 8100.
            return (android.RowBytes * android.Height) / 1024;
        }

        public string VersaoAplicativo {
            get {
                return _context.PackageManager.GetPackageInfo(_context.PackageName, 0).VersionName;
            }
        }

        public string Versao {
            // Appends the executing assembly's full name, which is what Assembly.ToString returns.
            get => $"Android {Build.VERSION.Release}, " + System.Reflection.Assembly.GetExecutingAssembly();
        }

        public string VersaoPlataforma {
            get => Build.VERSION.Release;
        }

        public Plataforma Plataforma {
            get => Plataforma.Android;
        }

        public bool EstaEmModoSandbox(string chaveModoSandbox) {
            var mPrefs = Application.Context.GetSharedPreferences("Config", FileCreationMode.Private);
            if (mPrefs == null) return false;
            // A missing key reads as false.
            return mPrefs.GetBoolean(chaveModoSandbox, false);
        }
        public void HabilitarModoSandbox(string chaveModoSandbox, bool habilitar) {
            var mPrefs = Application.Context.GetSharedPreferences("Config", FileCreationMode.Private);
            var editor = mPrefs.Edit();
            editor.PutBoolean(chaveModoSandbox, habilitar);
            // Apply updates the in-memory preferences at once and writes to disk later, so a
            // following EstaEmModoSandbox already sees the value.
            editor.Apply();
        }

        public void LogarEvento(string nomeDoEvento, System.Collections.Generic.IDictionary<String, String> propriedades) {
            // Sentry does not send a breadcrumb alone; it attaches it to later captured events.
            SentrySdk.AddBreadcrumb(nomeDoEvento, null, null, propriedades);
        }

        public void LogarErro(Exception exception) {
            SentrySdk.CaptureException(exception);
        }

        public void LogarErro(Exception exception, System.Collections.Generic.IDictionary<String, String> propriedades) {
            // The breadcrumb is added before the capture, so this event carries the message and
            // properties.
            SentrySdk.AddBreadcrumb(exception.Message, null, null, propriedades);
            SentrySdk.CaptureException(exception);
        }

        public void DefinirPropriedadesDoUsuario(System.Collections.Generic.IDictionary<String, String> propriedades) {
            // The Sentry user is the collaborator loaded from SQLite by the session's
            // ColaboradorId, and propriedades become scope tags.
            var colaborador = ColaboradorGatewaySQLiteFactory.Make()
                .BuscarPorId(Core.Infraestrutura.Utils.Sessao.sessao.ColaboradorId);

            SentrySdk.ConfigureScope(scope => {
                scope.User = new Sentry.SentryUser {
                    Id = colaborador.ID.ToString(),
                    Email = colaborador.Email.ToString()
                };
                scope.SetTags(propriedades);
            });
        }
    }
#pragma warning restore CS0618 // Type or member is obsolete
}
