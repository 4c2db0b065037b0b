/*
 * Checks whether the running Android version is past its support cutoff date and, if so, shows a
 * dialog warning that the system version is obsolete. The constructor builds the shared
 * version-check service from the Android platform, the device API level as an int and a
 * SQLite-backed configuration gateway. This class only adds the check against today's date and the
 * dialog. The dialog has one button that opens a help page in the browser and one that just closes
 * it.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using App.Droid.Utils.Componentes;
using Core.Infraestrutura;
using Core.Infraestrutura.VerificacaoSO;

namespace App.Droid.Utils
{
    public class ServicoVerificacaoVersaoSOAndroid
    {
        private readonly Context _context;
        private ServicoVerificacaoVersaoSO _servico;

        public ServicoVerificacaoVersaoSOAndroid(Context context)
        {
            _context = context;
            _servico = new ServicoVerificacaoVersaoSO(PlataformaEnum.Android, (int)Build.VERSION.SdkInt, ConfiguracaoVerificacaoSOGatewaySQLiteFactory.Make());
        }

        /// <summary>
        /// Returns true only when the cutoff was exceeded and the alert was shown, so the caller
        /// decides whether to go on. The title and message come from the shared service.
        /// </summary>
        public bool VerificaSeExtrapolouDataDeCorteDaVersaoEExibeAlerta()
        {
            // DateTime.Today drops the time of day, so the comparison is made per calendar day in
            // the device's local time.
            if (_servico.ExtrapolouDataLimiteParaAtualizarVersao(DateTime.Today))
            {
                var (titulo, mensagem) = _servico.ObterTituloEMensagemDeVersaoObsoleta();
                ExibirMensagemDeVersaoObsoletaDoSistema(titulo, mensagem);

                return true;
            }

            return false;
        }

        private void ExibirMensagemDeVersaoObsoletaDoSistema(string titulo, string mensagem)
        {
            // Closing only dismisses the dialog; the red color argument styles this negative
            // button.
            var fecharButton = new MessageDialog.ButtonConfig(Resource.Id.fechar, "Fechar", (dialog) =>
                                                                                            {
                                                                                                dialog.Dismiss();
                                                                                            },
                                                             MessageDialog.ButtonConfig.ButtonType.Negativo, Resource.Color.vermelho
                                                             );

            // Dismisses first, then starts opening the help page. The task is handed to
            // TaskExceptions.TentarExecutar instead of being awaited, because the click handler is
            // synchronous.
            var saiberMaisButton = new MessageDialog.ButtonConfig(Resource.Id.saiba_mais, "Saiba mais", (dialog) =>
                                                                                                         {
                                                                                                             dialog.Dismiss();
                                                                                                             TaskExceptions.TentarExecutar(AbrirCentralDeAjuda());
                                                                                                         },
                                                                 MessageDialog.ButtonConfig.ButtonType.Positivo);
            // Both buttons go into one list, with TipoDeDialog.Botao as the dialog type.
            var config = new MessageDialog.NotificationConfigBody(titulo, mensagem, new() { saiberMaisButton, fecharButton }, TipoDeDialog.Botao);

            MessageDialog.ExibirNotificacao(_context, config);
        }

        /// <summary>
        /// Opens the help article in the system's preferred browser mode, showing the page title
        /// and passing toolbar and control colors.
        /// </summary>
        private async Task AbrirCentralDeAjuda()
        {
            await Xamarin.Essentials.Browser.OpenAsync(new Uri("https://help.example/hc/pt-br/articles/360017307713-Configurações-recomendadas"), new Xamarin.Essentials.BrowserLaunchOptions()
            {
                LaunchMode = Xamarin.Essentials.BrowserLaunchMode.SystemPreferred,
                TitleMode = Xamarin.Essentials.BrowserTitleMode.Show,
                PreferredToolbarColor = System.Drawing.Color.AliceBlue,
                PreferredControlColor = System.Drawing.Color.Violet
            });
        }
    }
}
