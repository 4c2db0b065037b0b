/*
 * Decides whether to show a rate-the-app dialog, keeping its counters in the config_apprater
 * shared preferences. Iniciar runs its checks in order: a permanent opt-out, then a recorded crash
 * when crashes block the prompt, then a crash younger than the minimum number of days. If all
 * pass, it installs the crash-recording ExceptionHandler, counts this launch and stores the
 * first-launch time once. It shows the dialog when both the launch count and the days since the
 * first launch reach their minimums. One dialog button restarts the cycle and the other opts out
 * for good; the Configurar methods set the thresholds and texts before Iniciar runs.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Widget;
using Java.Lang;
using Thread = Java.Lang.Thread;
using Uri = Android.Net.Uri;

namespace App.Droid.Utils.UI.AppRater
{
    public class AppRater
    {
        readonly Context _contexto;

        /// <summary>
        /// Filled lazily by ObterSharedPreferences. AtualizarPreferencias and the click handlers
        /// read this field directly, so they rely on an earlier read having filled it, as Iniciar's
        /// first check does.
        /// </summary>
        ISharedPreferences _preferencias;

        string _messagem;

        string _textoDoBotaoPositivo;

        string _textoDoBotaoNegativo;

        /// <summary>
        /// Defaults: 7 days since the first launch, 3 days since the last crash and 7 counted
        /// launches; by default a crash only delays the prompt.
        /// </summary>
        long _minimoDeDiasAteExibir = 7;

        long _minimoDeDiasDoUltimoErro = 3;

        long _minimoDeVezesQueAbriuOApp = 7;

        bool _exibirSeOAppDeuErro = true;

        public AppRater(Context contexto)
        {
            _contexto = contexto;
        }

        async Task<ISharedPreferences> ObterSharedPreferences()
        {
            // Cached after the first call, so later reads reuse the same preferences object.
            return await Task.Run(() => _preferencias ?? (_preferencias = _contexto.GetSharedPreferences("config_apprater", FileCreationMode.Private)));
        }

        async Task<long> ObterValorDoUltimoErro()
        {
            var preferencias = await ObterSharedPreferences();
            // Stored as DateTime ticks; 0 means no crash has been recorded.
            return preferencias.GetLong("apprater_crashdate", 0);
        }

        async Task<long> ObterValorDaQuantidadeDeVezesQueAbriuOApp()
        {
            var preferencias = await ObterSharedPreferences();
            return preferencias.GetLong("apprater_launchcount", 0);
        }

        async Task<long> ObterValorDaUltimaVezQueAbriuOApp()
        {
            var preferencias = await ObterSharedPreferences();
            // This key holds the time of the first counted launch, which is written once per
            // cycle.
            return preferencias.GetLong("apprater_firstlaunch", 0);
        }

        async Task<bool> NaoDeveExibirNovamente()
        {
            var preferencias = await ObterSharedPreferences();
            return preferencias.GetBoolean("apprater_dontshowagain", false);
        }

        public async Task Iniciar()
        {
            if (await NaoDeveExibirNovamente())
            {
                return;
            }

            if (await JaDeuErroENaoDeveExibir()) {
                return;
            }

            if (await AindaNaoAtingiuTempoLimiteParaExibir())
            {
                return;
            }

            // Installed only after the blocking checks pass, so crashes are recorded from this
            // point on.
            IniciarExceptionHandler();

            await AtualizarPreferencias();
            await ExibirAlertaSeNecessario();
        }

        async Task<bool> JaDeuErroENaoDeveExibir()
        {
            // Blocks only when a crash exists and ExibirSeOAppDeuErro(false) was set; otherwise a
            // crash just delays the prompt.
            return await ObterValorDoUltimoErro() != 0 && !_exibirSeOAppDeuErro;
        }

        async Task<bool> AindaNaoAtingiuTempoLimiteParaExibir()
        {
            var dataDoErro = await ObterValorDoUltimoErro();
            // With no crash the stored value is 0, which gives DateTime.MinValue; adding 3 days is
            // still in the past, so the check passes. Example: a crash 1 day ago with the default
            // of 3 days returns true, and Iniciar stops.
            var dataDeErro = DateTime.FromBinary(dataDoErro);
            return DateTime.Now < dataDeErro.AddDays(_minimoDeDiasDoUltimoErro);
        }

        async Task AtualizarPreferencias()
        {
            await Task.Run(async () =>
            {
                // Both updates go into one editor and are saved by a single synchronous Commit, so
                // ExibirAlertaSeNecessario then reads the new count.
                var editor = _preferencias.Edit();

                await AtualizarPreferenciaDaQuantidade(editor);
                await AtualizarPreferenciaDaUltimaVezQueAbriu(editor);

                editor?.Commit();
            });
        }

        async Task AtualizarPreferenciaDaQuantidade(ISharedPreferencesEditor editor)
        {
            var quantidade = await ObterValorDaQuantidadeDeVezesQueAbriuOApp();
            // Example: a stored 6 becomes 7, which meets the default minimum of 7 launches.
            editor.PutLong("apprater_launchcount", quantidade + 1);
        }

        async Task AtualizarPreferenciaDaUltimaVezQueAbriu(ISharedPreferencesEditor editor)
        {
            var ultimaVez = await ObterValorDaUltimaVezQueAbriuOApp();
            // Only the first counted launch sets the timestamp, so the day limit counts from that
            // launch.
            if (ultimaVez == 0)
            {
                editor.PutLong("apprater_firstlaunch", DateTime.Now.Ticks);
            }
        }

        async Task ExibirAlertaSeNecessario()
        {
            var quantidade = await ObterValorDaQuantidadeDeVezesQueAbriuOApp();
            // The launch count and the day limit must both be met; either one alone does not show
            // the dialog.
            if (quantidade < _minimoDeVezesQueAbriuOApp)
            {
                return;
            }

            if (await JaAtingiuTempoLimiteParaExibir())
            {
                ExibirAlertaParaAvaliar(_contexto);
            }
        }

        async Task<bool> JaAtingiuTempoLimiteParaExibir()
        {
            var dataDaUltimaVez = await ObterValorDaUltimaVezQueAbriuOApp();
            var dataDaultimaVez = DateTime.FromBinary(dataDaUltimaVez);
            // Example: with the first launch on day 0 and the default of 7 days, this is true from
            // day 7 onward.
            return DateTime.Now >= dataDaultimaVez.AddDays(_minimoDeDiasAteExibir);
        }

        public AppRater ConfigurarMensagem(string mensagem)
        {
            _messagem = mensagem;
            return this;
        }

        public AppRater ConfigurarTextoBotaoPositivo(string text)
        {
            _textoDoBotaoPositivo = text;
            return this;
        }

        public AppRater ConfigurarTextoBotaoNegativo(string text)
        {
            _textoDoBotaoNegativo = text;
            return this;
        }

        public AppRater ConfigurarMinimoDeDiasDoUltimoErro(int dias)
        {
            _minimoDeDiasDoUltimoErro = dias;
            return this;
        }

        public AppRater ConfigurarMinimoDeVezesQueAbriu(long quantidade)
        {
            _minimoDeVezesQueAbriuOApp = quantidade;
            return this;
        }

        public AppRater ConfigurarMinimoDeDiasAteExibir(long dias)
        {
            _minimoDeDiasAteExibir = dias;
            return this;
        }

        public static async Task LimparConfiguracoesDoUsuario(Context contexto)
        {
            // Clears every key, including the opt-out and the crash date, so the whole cycle
            // starts over.
            await Task.Run(() => contexto.GetSharedPreferences("config_apprater", FileCreationMode.Private)?.Edit()?.Clear()?.Commit());
        }

        public AppRater ExibirSeOAppDeuErro(bool exibir)
        {
            _exibirSeOAppDeuErro = exibir;
            return this;
        }

        private void IniciarExceptionHandler()
        {
            var exceptionHandler = Thread.DefaultUncaughtExceptionHandler;
            // An ExceptionHandler from an earlier Iniciar call is already in place, so no second
            // one is wrapped around it.
            if (exceptionHandler is ExceptionHandler)
            {
                return;
            }

            // The previous handler is kept and is called after the crash date is stored.
            Thread.DefaultUncaughtExceptionHandler = new ExceptionHandler(exceptionHandler, _contexto);
        }

        private void ExibirAlertaParaAvaliar(Context contexto)
        {
            var builder = new AlertDialog.Builder(_contexto);
            builder.SetMessage(_messagem);
            builder.SetPositiveButton(_textoDoBotaoPositivo, PositiveClick);
            builder.SetNegativeButton(_textoDoBotaoNegativo, NegativeClick);
            builder.Create()
                .Show();
        }

        private async void NegativeClick(object sender, DialogClickEventArgs e)
        {
            // Declining restarts the cycle: the count goes back to 0 and the first launch to now,
            // so the minimum launches and days must pass again.
            var editor = _preferencias.Edit();

            await Task.Run(() =>
            {
                editor.PutLong("apprater_launchcount", 0);
                editor.PutLong("apprater_firstlaunch", DateTime.Now.Ticks);
                editor.Commit();
            });

            ((AlertDialog)sender)
                .Dismiss();
        }

        private async void PositiveClick(object sender, DialogClickEventArgs e)
        {
            var editor = _preferencias.Edit();

            try
            {
                // Opens this package's store page through the market scheme. If no app can handle
                // the request, a toast is shown instead.
                _contexto.StartActivity(new Intent(Intent.ActionView, Uri.Parse("market://details?id=" + Xamarin.Essentials.AppInfo.PackageName)));
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(_contexto, "No Play Store installed on device", ToastLength.Short).Show();
            }

            await Task.Run(() =>
            {
                // Set even when the store could not be opened, so the prompt does not return
                // unless the settings are cleared.
                editor.PutBoolean("apprater_dontshowagain", true);
                editor.Commit();
            });

            ((AlertDialog)sender).Dismiss();
        }
    }
}
