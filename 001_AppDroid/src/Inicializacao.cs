/*
 * Startup activity that initializes crash reporting, paths, culture, Xamarin.Essentials and
 * ReactiveUI on a background task, then installs the device context, runs migrations and asks
 * LoginController to check the session. The session check receives three callbacks: open the
 * orders listing, go to first login, or force a synchronization. Opening the listing and forcing a
 * sync are deferred through flags while the activity is not resumed. OnResume and the end of
 * migrations both drain those flags. A sync result leads to a password update, a login, a logout
 * of a blocked collaborator, an error alert, or a new session check.
 */
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using Xamarin.Essentials;
using Core.Administrativo;
using Core.Infraestrutura;
using Core.Infraestrutura.Preferencias;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using Core.Sincronizacao.UI;
using App.Droid.Utils;
using App.Droid.Usuarios;
using App.Droid.Menu;
using App.Droid.Sincronizacao;
using App.Droid.Pedidos.ListagemPedidos;
using System;
using Android.App;
using System.Runtime;
using Sentry;
using Sentry.Protocol;
using System.Linq;
using Android.Net;
using Core.Infraestrutura.Threading;
using Core.Infraestrutura.Threading.Tasks;
using App.Droid.Utils.UI;
using App.Droid.Utils.Lifecycle;
using App.Droid.Pedidos.ListagemPedidosRefactor;
using Core.Administrativo.RecursosBeta;
using App.Droid.Agenda.Notificacoes;
using App.Droid.Pedidos.Presenter;
using AndroidX.Lifecycle;

namespace App.Droid
{
    [Activity(Label = "Inicializacao",
        ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Portrait)]
    public class Inicializacao : AppCompatActivity
    {
        IDeviceContext _deviceContext;
        InicializacaoViewModel _viewModel;

        /// <summary>
        /// Static, so every Inicializacao instance shares it. OnPause sets it and OnResume clears
        /// it, and IniciarAplicativo reads it to decide whether starting the listing must wait.
        /// </summary>
        static bool _aplicativoEstaEmPause;
        /// <summary>
        /// Static request to open the listing, recorded while paused and consumed once by
        /// InicializarListagemDePedidosESincronizacao.
        /// </summary>
        static bool _deveAbrirListagemDePedidosOnResume;

        /// <summary>
        /// Per-instance request for a forced sync, recorded while the activity was not resumed.
        /// </summary>
        bool _obrigarSincronizacaoQuandoResumido;

        public const string ConfigurationChangedPrincipal = "ConfigurationChangedPrincipal";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            BloquearRotacaoDaTela();

            SetContentView(Resource.Layout.tela_inicial);

            _viewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel<InicializacaoViewModel>(this, () => new InicializacaoViewModel());
            // Observers are attached before the background task triggers migrations, so the
            // end-of-migration signal can drain deferred requests.
            ConfigurarObservers();

            // The order matters: dependencies such as Platform.Init come first, the device context
            // must exist before LoginController receives it, and migrations are triggered before
            // the session is checked.
            TaskExceptions.TentarExecutar(AppTask.Run(async () =>
            {
                await IniciarDependencias(savedInstanceState);

                ConfigurarDeviceContext();

                _viewModel.ExecutarMigracao();
                await InicializarAppAsync();
            }));
        }

        /// <summary>
        /// Thread and VM policies only log violations. The unbuffered-IO and content-URI checks
        /// exist only from API 26 (Oreo) on, hence the version guards.
        /// </summary>
        void ConfigurarStrictMode()
        {
            var threadPolicyBuilder = new StrictMode.ThreadPolicy.Builder();
            threadPolicyBuilder = threadPolicyBuilder.DetectDiskWrites();
            threadPolicyBuilder = threadPolicyBuilder.DetectNetwork();
            threadPolicyBuilder = threadPolicyBuilder.DetectCustomSlowCalls();
            threadPolicyBuilder = threadPolicyBuilder.DetectResourceMismatches();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                threadPolicyBuilder = threadPolicyBuilder.DetectUnbufferedIo();
            }
            threadPolicyBuilder = threadPolicyBuilder.PenaltyLog();
            StrictMode.SetThreadPolicy(threadPolicyBuilder.Build());

            StrictMode.VmPolicy.Builder vmPolicyBuilder = new StrictMode.VmPolicy.Builder();
            vmPolicyBuilder = vmPolicyBuilder.DetectLeakedClosableObjects();
            vmPolicyBuilder = vmPolicyBuilder.DetectLeakedSqlLiteObjects();
            vmPolicyBuilder = vmPolicyBuilder.DetectFileUriExposure();
            vmPolicyBuilder = vmPolicyBuilder.DetectLeakedRegistrationObjects();
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                vmPolicyBuilder = vmPolicyBuilder.DetectContentUriWithoutPermission();
            }
            vmPolicyBuilder = vmPolicyBuilder.PenaltyLog();
            StrictMode.SetVmPolicy(vmPolicyBuilder.Build());
        }

        void BloquearRotacaoDaTela()
        {
            RequestedOrientation = global::Android.Content.PM.ScreenOrientation.Locked;
        }

        async Task IniciarDependencias(Bundle savedInstanceState)
        {
            SentryXamarin.Init(options =>
            {
                options.Dsn = "https://SENTRY_PUBLIC_KEY@sentry.io/SENTRY_PROJECT_ID";
                // Drops ui.lifecycle breadcrumbs whose data has a "screen" key with a null value;
                // returning null discards a breadcrumb, and every other breadcrumb passes
                // unchanged.
                options.BeforeBreadcrumb = (breadcrumb) =>
                {
                    if (breadcrumb.Category == "ui.lifecycle" && breadcrumb.Data != null &&
                        breadcrumb.Data.TryGetValue("screen", out var screen) && screen == null)
                    {
                        return null;
                    }

                    return breadcrumb;
                };
            });
            CaminhosPadrao.RegistrarInstanciaDoCaminhosDoSistema();
            CultureInfoPeltaro.Bootstrap();
            // Gives Xamarin.Essentials the current activity, which the barcode scanner later reads
            // through Platform.CurrentActivity.
            Platform.Init(this, savedInstanceState);
            await AppTask.Run(ReactiveUIService.Inicializar);
        }

        void ConfigurarDeviceContext()
        {
            // Stored globally and handed to the dev log; VerificarSessaoAsync passes this same
            // instance to LoginController.
            _deviceContext = new AndroidDeviceContext(this);
            ApplicationEnvironment.DeviceContext = _deviceContext;
            DevLogGateway.Inicializar(_deviceContext);
        }

        async Task InicializarAppAsync()
        {
            await VerificarSessaoAsync();

            // A device control is created only when the session lacks one, so rerunning this after
            // a successful sync keeps the existing one.
            if (Sessao.sessao.ControlDevice == null)
            {
                IDeviceControl deviceControl = new AndroidDeviceControl(this.ApplicationContext);
                Sessao.sessao.ControlDevice = deviceControl;
            }
        }

        async Task VerificarSessaoAsync()
        {
            var loginController = new LoginController(this._deviceContext, DevLogGateway.LogarErro);
            var conexao = new ConexaoInternet(this.Application);
            var preferencias = PreferenciasFactory.Make();
            await loginController.VerificarSessaoAsync(IniciarAplicativo, FazerPrimeiroLogin, ObrigarSincronizacaoSeEstiverAtivo, 0, conexao, preferencias);
        }

        void IniciarAplicativo(bool catalogoAberto, int pedidoID, int indexTab)
        {
            // Notifications are scheduled even when opening the listing is deferred below.
            AlarmeDeEventosService.Make(this, false).AgendarNotificacoes(0);

            if (_aplicativoEstaEmPause)
            {
                _deveAbrirListagemDePedidosOnResume = true;
                return;
            }

            IniciarActivityListagemPedidos();
        }

        void IniciarActivityListagemPedidos()
        {
            MenuAplicativo.RemoverReferenciaDoItemSelecionado();

            // A beta-feature check picks the listing: with access ListagemPedidosActivity,
            // otherwise ListagemPedidos2.
            var intent = CriarIntent(AcessoRecursoBetaServices.TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidListagemDePedidos()
                ? typeof(Pedidos.ListagemPedidos.ListagemPedidosActivity)
                : typeof(Pedidos.ListagemPedidosRefactor.ListagemPedidos2));

            StartActivity(intent);
            // Finishing takes the startup screen off the back stack.
            this.Finish();
        }

        Intent CriarIntent(Type type)
        {
            var intent = new Intent(this, type);
            // ClearTop removes activities above an existing listing instance and NoAnimation skips
            // the transition.
            intent.AddFlags(ActivityFlags.ClearTop | ActivityFlags.NoAnimation | ActivityFlags.NewTask);
            intent.PutExtra("AbrirMenu", true);
            // Forwarded extras fall back to false or 0 when this activity's intent has no extras
            // or lacks the key; e.g. a launch with no extras passes isBoot=false and eventoID=0.
            intent.PutExtra("isBoot", ObterExtraDeValorBooleano("isBoot"));
            intent.PutExtra("atividadeID", ObterExtraDeValorInteiro("atividadeID"));
            intent.PutExtra("isNotificacao", ObterExtraDeValorBooleano("isNotificacao"));
            intent.PutExtra("eventoID", ObterExtraDeValorInteiro("eventoID"));
            intent.PutStringArrayListExtra("aberturaDeepLink", ObterDadosDeAcessoDoDeepLink());
            return intent;
        }

        /// <summary>
        /// Intent.Extras is null when the launching intent carried no extras, so it is checked
        /// before any read.
        /// </summary>
        private bool ObterExtraDeValorBooleano(string chave)
        {
            if (IntentExtrasEhNulo())
            {
                return false;
            }

            return Intent.Extras.GetBoolean(chave, false);
        }

        private bool IntentExtrasEhNulo()
        {
            return Intent.Extras == null;
        }

        private int ObterExtraDeValorInteiro(string chave)
        {
            if (IntentExtrasEhNulo())
            {
                return 0;
            }

            return Intent.Extras.GetInt(chave, 0);
        }

        void FazerPrimeiroLogin()
        {
            var telaInicialIntent = new Intent(this, typeof(TelaInicialActivity));
            telaInicialIntent.AddFlags(ActivityFlags.NoAnimation);
            StartActivity(telaInicialIntent);
            this.Finish();
        }

        void ObrigarSincronizacaoSeEstiverAtivo()
        {
            // Resumed is the highest lifecycle state, so this holds only while resumed; otherwise
            // the request waits in the flag.
            if (this.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Resumed))
            {
                ObrigarSincronizacao();
                return;
            }

            _obrigarSincronizacaoQuandoResumido = true;
        }

        void ObrigarSincronizacao()
        {
            var fragment = SincronizacaoFragment.ApresentarModoSincronizar(this);
            fragment.AoFinalizarSincronizacaoComResultado += async (sender, args) =>
            {
                // Statuses are checked in order: ErroLogin leads to a password update,
                // PerdeuAcesso to login, ColaboradorBloqueado to logout with the returned message,
                // any other failure to an alert, and success to a new session check.
                if (args.Resultado.Status == StatusSincronizacao.ErroLogin) {
                    SolicitarAtualizacaoDeSenha();
                }
                else if(args.Resultado.Status == StatusSincronizacao.PerdeuAcesso) {
                    SolicitarLogin();
                }
                else if(args.Resultado.Status == StatusSincronizacao.ColaboradorBloqueado) {
                    DeslogarColaborador(args.Resultado.Mensagem);
                }
                else if (args.Resultado.Status != StatusSincronizacao.Sucesso) {
                    await AlertViewFactory.Make().ExibirMensagem("Não foi possível sincronizar", args.Resultado.Mensagem, "Ok");
                }
                else if (args.Resultado.Status == StatusSincronizacao.Sucesso)
                {
                    await InicializarAppAsync();
                }
            };
            // Cancelling the sync still opens the orders listing, with default arguments.
            fragment.Cancelado += () => IniciarAplicativo(false, 0, 0);
        }

        void SolicitarAtualizacaoDeSenha()
        {
            // Each of these three handlers hands navigation to the login presenter and finishes
            // this activity.
            var navegarParaTelaDeLogin = new NavegarParaTelaDeLoginPresenter(this);
            navegarParaTelaDeLogin.SolicitarAtualizacaoDaSenha();
            this.Finish();
        }

        void SolicitarLogin()
        {
            var navegarParaTelaDeLogin = new NavegarParaTelaDeLoginPresenter(this);
            navegarParaTelaDeLogin.InformarPerdaDeAcesso();
            this.Finish();
        }

        void DeslogarColaborador(string mensagemErro)
        {
            var navegarParaTelaDeLogin = new NavegarParaTelaDeLoginPresenter(this);
            navegarParaTelaDeLogin.InformarColaboradorBloqueado(mensagemErro);
            this.Finish();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _aplicativoEstaEmPause = true;
        }

        protected override void OnResume()
        {
            base.OnResume();
            _aplicativoEstaEmPause = false;
            // Drains requests that callbacks recorded while the activity was paused.
            InicializarListagemDePedidosESincronizacao();
        }

        private void ConfigurarObservers()
        {
            _viewModel.EstaExecutandoMigracoes.Observe(this, LiveDataObserverFactory.CreateBooleanObserver(iniciar =>
            {
                // A false value means migrations have ended, so requests recorded before that
                // point are drained.
                if (!iniciar)
                {
                    InicializarListagemDePedidosESincronizacao();
                }
            }));
        }

        private void InicializarListagemDePedidosESincronizacao()
        {
            // Each flag is cleared before acting, so a second drain, such as OnResume after the
            // migration observer, does not start the listing or the sync twice.
            if (_deveAbrirListagemDePedidosOnResume)
            {
                _deveAbrirListagemDePedidosOnResume = false;
                IniciarActivityListagemPedidos();
            }

            if (_obrigarSincronizacaoQuandoResumido)
            {
                _obrigarSincronizacaoQuandoResumido = false;
                ObrigarSincronizacao();
            }
        }

        string[] ObterDadosDeAcessoDoDeepLink()
        {
            var uri = this.Intent?.Data;
            var pathSegments = uri?.PathSegments;
            // e.g. a data URI with path /a/b yields ["a","b"]; with no data URI the result is
            // null.
            var pathSegmentsArray = pathSegments?.ToArray();
            return pathSegmentsArray;
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            var intent = new Intent(ConfigurationChangedPrincipal);
            SendBroadcast(intent);
        }

        // Called when memory is critical.
        public override void OnLowMemory()
        {
            base.OnLowMemory();
            GC.Collect();
        }

        // Called when the system asks the app to release memory so it is not killed
        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            base.OnTrimMemory(level);
            GC.Collect();
        }
    }

    /// <summary>
    /// Treats its context as an Activity and replays that activity's current configuration through
    /// OnConfigurationChanged.
    /// </summary>
    [BroadcastReceiver]
    public class ConfigurationChangedReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            ((context as Activity)).OnConfigurationChanged(((context as Activity)).Resources.Configuration);
        }
    }
}
