/*
 * Options screen shown inside the drawer. It displays the logged-in user, the app version, and the
 * company ID, name and logo, and it offers logout. For the account's responsible user it also
 * offers an account-deletion info dialog. Two hidden gestures rely on click counters kept in view
 * Tags: ten taps on the logo open ConfiguracoesInternasActivity, and five taps on the version
 * label compress the company's local database and upload it through S3Gateway, with progress shown
 * in that label. The upload runs on a worker thread, so every UI update goes through
 * RunOnUiThread, and the compressed file is deleted whether or not the upload succeeds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Agenda.Notificacoes;
using App.Droid.Metricas;
using App.Droid.Menu;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core;
using Core.Administrativo;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Xamarin.Essentials;

namespace App.Droid.Opcoes
{
    /// <summary>
    /// Orientation and keyboard changes do not recreate the activity, so the Tag click counters and
    /// the label updates of a running upload survive rotation.
    /// </summary>
    [Activity(ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    public class Opcoes : DrawerActivity
    {
        View _viewInflater;

        TextView _mensagemUsuarioLogado;

        TextView _mensagemVersao;

        TextView _textoIdenficacaoEmpresa;

        LoginController _loginController;

        public static void Apresentar(Context context)
        {
            // Does nothing when called from an Opcoes instance, so the screen is not stacked on
            // top of itself.
            if (typeof(Opcoes).IsEquivalentTo(context.GetType()))
                return;

            var activity = new Intent(context, typeof(Opcoes));
            activity.AddFlags(ActivityFlags.NoAnimation);
            context.StartActivity(activity);
        }

        public Opcoes() : base(ViewStates.Gone)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = GetString(Resource.String.title_opcoes);

            // Metricas is not set here; Logout assigns it just before the logout call.
            _loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro);
            
            var inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
            _viewInflater = inflater.Inflate(Resource.Layout.Opcoes, null);

            var viewContent = _viewInflater.FindViewById<LinearLayout>(Resource.Id.viewContent);

            // Content is added before the session check, so the layout is in place even when the
            // check fails and OnCreate returns early.
            AdicionarConteudoPrincipal(viewContent);

            // Everything below reads Sessao.sessao, so it must not run without a valid session.
            if (!this.VerificarSessao())
                return;

            var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            var nomeUsuario = colaborador.Nome;

            _mensagemUsuarioLogado = FindViewById<TextView>(Resource.Id.mensagemUsuarioLogado);
            // The layout's text is used as a format template whose {0} placeholder receives the
            // user's name. The version label below works the same way.
            _mensagemUsuarioLogado.Text = string.Format(_mensagemUsuarioLogado.Text, nomeUsuario);

            var versaoNomeCompleto = ApplicationContext.PackageManager.GetPackageInfo(ApplicationContext.PackageName, 0).VersionName;
            _mensagemVersao = FindViewById<TextView>(Resource.Id.mensagemVersao);
            _mensagemVersao.Text = string.Format(_mensagemVersao.Text, versaoNomeCompleto);
            // Tag holds the click counter. It must start as an int because LabelVersaoClicado
            // casts it back to int.
            _mensagemVersao.Tag = 0;
            _mensagemVersao.Click += LabelVersaoClicado;

            _textoIdenficacaoEmpresa = FindViewById<TextView>(Resource.Id.textoIdenficacaoEmpresa);
            _textoIdenficacaoEmpresa.Text = $"ID Empresa: {Sessao.sessao.EmpresaLogada.ID}";

            var logoEmpresa = FindViewById<ImageView>(Resource.Id.logoEmpresa);
            // Same counter scheme for the logo, read by LogoEmpresaClicado.
            logoEmpresa.Tag = 0;
            logoEmpresa.Click += LogoEmpresaClicado;

            // When no logo is stored, the ImageView keeps whatever image the layout gives it.
            if (string.IsNullOrEmpty(Sessao.sessao.EmpresaLogada.LogomarcaBase64) == false)
            {
                logoEmpresa.SetImageBitmap(ImageUtils.ConverterBase64ToBitmap(Sessao.sessao.EmpresaLogada.LogomarcaBase64));
            }

            FindViewById<TextView>(Resource.Id.mensagemEmpreda).Text = Sessao.sessao.EmpresaLogada.NomeEmpresa;

            FindViewById<LinearLayout>(Resource.Id.botaoLogout).Click += ConfirmarLogout;

            // Only the responsible user gets the delete-account entry shown and wired; for other
            // users nothing is changed here.
            if (colaborador.Responsavel)
            {
                var layoutExcluirConta = FindViewById<LinearLayout>(Resource.Id.layoutExcluirConta);
                var botaoExcluirConta = FindViewById<LinearLayout>(Resource.Id.botaoExcluirConta);

                layoutExcluirConta.ExibirView();

                // The click is wired only when the button exists in the layout.
                if (botaoExcluirConta != null)
                    botaoExcluirConta.Click += ClicouEmExcluirConta;
            }
        }

        void ClicouEmExcluirConta(object sender, EventArgs e)
        {
            // The dialog only explains how deletion is requested; none of its buttons deletes
            // anything.
            var buttons = new List<MessageDialog.ButtonConfig>
            {
                new MessageDialog.ButtonConfig(Resource.Id.buttonPositivo, "Ver termos e condições de uso", dialog =>
                {
                    try
                    {
                        // The dialog closes before the browser opens. The catch covers exceptions
                        // thrown while starting the call, and failures of the returned task go to
                        // TaskExceptions.TentarExecutar.
                        dialog.Dismiss();
                        TaskExceptions.TentarExecutar(Browser.OpenAsync("https://empresa.example/termos-e-condicoes/", BrowserLaunchMode.SystemPreferred));
                    }
                    catch(Exception ex)
                    {
                        Toast.MakeText(this, "Houve um erro ao abrir o navegador", ToastLength.Long)?.Show();
                        DevLogGateway.LogarErro(ex);
                    }

                }),
                new MessageDialog.ButtonConfig(Resource.Id.buttonPositivo, "Falar com a Peltaro", dialog =>
                {
                    try
                    {
                        dialog.Dismiss();

                        // Opens the phone dialer on a fixed number. Failures are only logged, and
                        // the user sees no message.
                        var mobileScheduleIntent = UtilsAndroid.CriarAberturaDeTelefone("tel:00000000000");
                        StartActivity(mobileScheduleIntent);
                    }
                    catch(Exception ex)
                    {
                        DevLogGateway.LogarErro(ex);
                    }
                }),
                new MessageDialog.ButtonConfig(Resource.Id.buttonNegativo, "Fechar", dialog => dialog.Dismiss())
            };

            var config = new MessageDialog.NotificationConfigBody(
                titulo: "Quer mesmo excluir a sua conta Peltaro?",
                mensagem: "Para excluir uma conta no Peltaro, o responsável da conta deve entrar em contato com a nossa central de atendimento pelo chat do sistema ou telefone.\n\nConfira mais detalhes sobre exclusão de conta nos Termos e Condições de Uso. Esta ação não poderá ser desfeita.",
                buttonConfigs: buttons,
                TipoDeDialog.Botao
            );

            MessageDialog.ExibirNotificacao(this, config);
        }
        

        /// <summary>
        /// Passed as the logout callback, so the restart happens only after the controller
        /// finishes.
        /// </summary>
        void ReiniciarAplicativo() => App.ReiniciarAplicativo(this);

        void ConfirmarLogout(object sender, EventArgs e)
        {
            var dialog = new CustomDialog(this, TipoDialog.SimNao, GetString(Resource.String.dialog_titulo_logout), GetString(Resource.String.dialog_texto_logout), null, GetString(Resource.String.sair), GetString(Resource.String.cancelar));
            dialog.BotaoClicado += AoResponderDialogLogout;
            dialog.Show();
        }

        void AoResponderDialogLogout(TipoBotao botao)
        {
            // Only the confirm button logs out; any other button does nothing here.
            if (botao == TipoBotao.Sim)
                Logout(this, EventArgs.Empty);
        }

        void Logout(object sender, EventArgs e)
        {
            var alarmeDeEventosService = AlarmeDeEventosService.Make(this, false);
            // Scheduled notifications are cleared before the logout call.
            alarmeDeEventosService.LimparNotificacoes();

            _loginController.Metricas = MetricasAndroidFactory.Make(this);
            _loginController.FazerLogout(ReiniciarAplicativo);
        }

        void LogoEmpresaClicado(object sender, EventArgs e)
        {
            var viewClicada = (View)sender;
            // Counter example: the tenth tap sets the Tag to 10 and opens the internal settings.
            // Later taps raise it to 11, 12 and so on and open nothing, until a new instance
            // resets it in OnCreate.
            var numeroDeCliques = (int)viewClicada.Tag;
            numeroDeCliques += 1;
            viewClicada.Tag = numeroDeCliques;
            if (numeroDeCliques == 10)
            {
                var intent = new Intent(this, typeof(ConfiguracoesInternasActivity));
                StartActivity(intent);
            }
        }

        async void LabelVersaoClicado(object sender, EventArgs e)
        {
            var viewClicada = (View)sender;
            var numeroDeCliques = (int)viewClicada.Tag;
            numeroDeCliques += 1;
            viewClicada.Tag = numeroDeCliques;
            // Only the fifth tap starts the upload. Further taps keep counting but never equal 5
            // again, so no second upload starts.
            if (numeroDeCliques == 5)
                await FazerUploadDoBancoDeDadosAsync();
        }

        async Task FazerUploadDoBancoDeDadosAsync()
        {
            // Runs off the UI thread, which is why the label and toast helpers go through
            // RunOnUiThread.
            await Task.Run(async () =>
            {
                // Stays null if compression throws, and the cleanup in finally then skips
                // deletion.
                string arquivoCompactado = null;

                try
                {
                    ExibirMensagemNoLabelDaVersao("Preparando relatório...");
                    arquivoCompactado = ObterCaminhoDoArquivoCompactado();
                    await FazerUploadAsync(arquivoCompactado);
                    
                    ExibirMensagemNoLabelDaVersaoENoToast("Pronto.");
                }
                catch (Exception exception)
                {
                    ExibirMensagemNoLabelDaVersao("Problema no envio do relatório.");
                    // The label gets a fixed text while the toast shows the exception's own
                    // message.
                    ExibirMensagemNoToast(exception.Message);

                    DevLogGateway.LogarErro(exception);
                }
                finally
                {
                    // The compressed file is removed after success and after failure alike.
                    ApagarArquivoCompactadoSeExistir(arquivoCompactado);
                }
            });
        }

        void ExibirMensagemNoLabelDaVersao(string mensagem)
        {
            RunOnUiThread(() => _mensagemVersao.Text = mensagem);
        }

        string ObterCaminhoDoArquivoCompactado()
        {
            string localDoBanco = LocalDaBaseDeDados();

            // The backup name comes from the database file name only, not its folder.
            var nomeBackupCompactado = NomeBackupCompactado.Make(Path.GetFileName(localDoBanco));
            var backupBD = new BackupBD(localDoBanco, nomeBackupCompactado.Nome);
            // Returns the path of the compressed file, which FazerUploadAsync sends and the
            // finally block deletes.
            return backupBD.PrepararArquivosDoBackupECompactar();
        }

        static string LocalDaBaseDeDados()
        {
            // Each company has its own database file, chosen by the logged-in company's ID.
            return MobileBD.CaminhoBd(Sessao.sessao.EmpresaLogada.ID.ToString());
        }

        async Task FazerUploadAsync(string arquivoCompactado)
        {
            var s3Gateway = new S3Gateway(AcessoAWS.API_KEY, AcessoAWS.ACCESS_KEY);
            // Progress events update the version label; for example, a progress of 42 shows
            // "Enviando relatório... 42%".
            s3Gateway.AoAtualizarProgressoDoUpload += AoAtualizarProgressoDoUpload;
            // Uploads to a fixed bucket with the keys from AcessoAWS.
            await s3Gateway.FazerUploadAsync("bucket-relatorios-mobile", arquivoCompactado);
        }

        void AoAtualizarProgressoDoUpload(object sender, S3GatewayProgressoUploadEventArgs args)
        {
            ExibirMensagemNoLabelDaVersao($"Enviando relatório... {args.Progresso}%");
        }

        void ExibirMensagemNoLabelDaVersaoENoToast(string mensagem)
        {
            ExibirMensagemNoLabelDaVersao(mensagem);
            ExibirMensagemNoToast(mensagem);
        }

        void ExibirMensagemNoToast(string mensagem)
        {
            RunOnUiThread(() => Toast.MakeText(this, mensagem, ToastLength.Long).Show());
        }

        void ApagarArquivoCompactadoSeExistir(string arquivoCompactado)
        {
            // Skips the null path left by a failed compression and a file that no longer exists.
            if (arquivoCompactado != null && File.Exists(arquivoCompactado))
            {
                File.Delete(arquivoCompactado);
            }
        }
    }
}
