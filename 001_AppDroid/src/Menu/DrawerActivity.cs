/*
 * Base activity that puts screen content under a toolbar and, when enabled, a side navigation
 * drawer whose items open the app's main screens or run actions. OnCreate picks the layout from
 * the constructor flag and the intent extras. It builds the drawer menu from the session's
 * logged-in collaborator and company, and wires a DrawerViewModel whose selected-item LiveData
 * moves the highlighted entry. Drawer clicks go through OnClick, which stores the selection in the
 * view model before navigating. A manual data refresh runs a sync fragment whose outcome comes
 * back to ResultadoSincronizarDados. OnResume refreshes the update prompt and the news entry only
 * when the drawer menu was built.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.View;
using AndroidX.LocalBroadcastManager.Content;
using AndroidX.Lifecycle;
using App.Droid.Agenda;
using App.Droid.Agenda.Notificacoes;
using App.Droid.Clientes;
using App.Droid.FaleConosco;
using App.Droid.Menu.Refactory;
using App.Droid.Menu.Refactory.Model;
using App.Droid.Navegacao;
using App.Droid.Opcoes;
using App.Droid.Pagamentos;
using App.Droid.Pedidos.Presenter;
using App.Droid.Presenters;
using App.Droid.Produtos;
using App.Droid.Relatorio;
using App.Droid.Representadas;
using App.Droid.Sincronizacao;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using App.Droid.Views;
using Core.Administrativo;
using Core.Administrativo.AlertaDeVencimento;
using Core.Agenda;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Preferencias;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.VerificacaoSO;
using Core.Novidades;
using Core.Novidades.UseCases;
using Core.Sincronizacao;
using System;
using System.Threading.Tasks;

namespace App.Droid.Menu
{

    [Activity(Theme = "@style/AppTheme")]
    public abstract class DrawerActivity : AppCompatActivity, MenuItemBaseModel.IAcao
    {
        public static string ChaveNovaRota = "PedidoMenuID";

        /// <summary>
        /// Survives configuration changes; holds the stored menu selection and the RecarregarDados
        /// flag that the sync flow and the Pedidos navigation share.
        /// </summary>
        protected DrawerViewModel _drawerViewModel;
        private readonly LoginController _loginController;
        private readonly INovidadeGateway _novidadeGateway = NovidadeGatewayFactoy.Make();
        /// <summary>
        /// Registered in OnCreate; its result callback marks news as read.
        /// </summary>
        private AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherWebViewNovidades;

        private MenuListView _menuListView;
        private HeaderView _headerView;
        private AndroidX.DrawerLayout.Widget.DrawerLayout _drawerLayout;
        private MenuAplicativoRefactory _menuAplicativo;

        /// <summary>
        /// Defaults to true; a constructor may change it, and OnCreate can force it to false from
        /// intent extras.
        /// </summary>
        protected bool ExibirMenuLateral = true;
        /// <summary>
        /// Passed to the floating button controller in OnCreate; keeps the enum default when the
        /// chosen constructor doesn't set it.
        /// </summary>
        protected ViewStates VisibilidadeFloatButton;
        protected FloatingActionButtonController FabController;

        /// <summary>
        /// Every constructor creates a LoginController bound to this activity; it is used only to
        /// sync multi-account records while the drawer is built.
        /// </summary>
        protected DrawerActivity() : base()
        {
            _loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro);
        }

        /// <summary>
        /// Chains to the two-argument constructor with the side menu enabled.
        /// </summary>
        protected DrawerActivity(ViewStates visibilidadeFloatButton) : this(true, visibilidadeFloatButton)
        {
            _loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro);
        }

        protected DrawerActivity(bool menuLateral) : base()
        {
            ExibirMenuLateral = menuLateral;
            _loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro);
        }

        protected DrawerActivity(bool menuLateral, ViewStates visibilidadeFloatButton)
        {
            ExibirMenuLateral = menuLateral;
            VisibilidadeFloatButton = visibilidadeFloatButton;
            _loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // AndroidX requires result launchers to be registered before the activity is started,
            // so this runs first in OnCreate.
            RegistrarCallbacksActivityResultLauncher();
            // The flag is read once and removed, so later reads of this Intent return false; the
            // factory lambda runs only when the view model is first created, so a recreated
            // activity keeps the original value.
            var abrirMenu = Intent.GetBooleanExtra("AbrirMenu", false);
            Intent.RemoveExtra("AbrirMenu");
            _drawerViewModel = this.ObterViewModel<DrawerViewModel>(() => new DrawerViewModel(abrirMenu));
            // Either intent extra checked in ObterExibirMenuLateral hides the drawer regardless of
            // the constructor flag.
            ExibirMenuLateral = ObterExibirMenuLateral();
            if (ExibirMenuLateral)
            {
                SetContentView(Resource.Layout.activity_drawer);
                SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar));
                SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.ic_material_menu);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
                ConfigurarMenuLateral();
                // Must follow ConfigurarMenuLateral, because the observer calls _menuAplicativo,
                // which is assigned there.
                ConfigurarMenuObserver();
            }
            else
            {
                // Without the drawer, the transition layout is used and the home button shows a
                // back icon; _drawerLayout and _menuAplicativo stay null.
                SetContentView(Resource.Layout.activity_drawer_com_transicao);
                SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolBar));
                SupportActionBar.SetHomeAsUpIndicator(Resource.Mipmap.ic_voltar);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // Runs in both branches; the subclass's AcaoFloatActionButton override becomes the
            // click action.
            FabController = new FloatingActionButtonController(this);
            FabController.Configurar(VisibilidadeFloatButton, AcaoFloatActionButton);
        }

        private void RegistrarCallbacksActivityResultLauncher()
        {
            _activityResultLauncherWebViewNovidades = this.RegistrarCallbackActivityResultLauncher(OnActivityResultWebViewNovidades);
        }

        private void ConfigurarMenuObserver()
        {
            _drawerViewModel
                .MenuSelecionado
                .Observe(this, LiveDataObserverFactory.CreateIntObserver(menuId =>
                {
                    // Moves the highlight from the previously stored item to the new id; fires on
                    // every value the view model sets or posts.
                    _menuAplicativo.SetPosicaoDoItemSelecionado(_drawerViewModel.AntigoItemSelecionado, menuId);
                }));
        }

        private bool ObterExibirMenuLateral()
        {
            if (Intent.GetBooleanExtra("SelecionarRegistro", false))
                return false;

            if (Intent.GetBooleanExtra("FluxoDeNavegacao", false))
                return false;

            return ExibirMenuLateral;
        }

        private void ConfigurarMenuLateral()
        {
            _drawerLayout = FindViewById<AndroidX.DrawerLayout.Widget.DrawerLayout>(Resource.Id.drawer_layout);
            _menuListView = FindViewById<MenuListView>(Resource.Id.menuListView);
            _headerView = FindViewById<HeaderView>(Resource.Id.headerView);

            // The session collaborator decides admin rights: a responsible collaborator also
            // counts as administrator, e.g. Responsavel true with Administrador false still gives
            // true.
            var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            bool colaboradorLogadoEResponsavel = colaborador.Responsavel;
            bool colaboradorLogadoEAdministrador = colaborador.Administrador || colaboradorLogadoEResponsavel;
            // The sync task goes to TentarExecutar and is not awaited here, so the liberated
            // accounts read on the next line may not reflect it yet.
            AtualizarRegistrosDeColaboradoresMulticontas();
            var contasMulticonta = ColaboradorMulticonta.BuscarLiberados();
            int quantidadeDeAgendaItems = ObterQuantidadeDeEventosDaAgenda();
            var quantidadeDeNovidadesNaoLidas = _novidadeGateway.ObterTotalNaoLido();
            var ehContaDeTeste = colaborador.EhContaTeste();
            _menuAplicativo = new MenuAplicativoRefactory(this, _headerView, _menuListView, _drawerLayout,
                this, Sessao.sessao.EmpresaLogada.IsIndustria, EmpresaIsCliente(),
                colaboradorLogadoEAdministrador, contasMulticonta, quantidadeDeAgendaItems,
                quantidadeDeNovidadesNaoLidas, Sessao.sessao.EmpresaLogada.ID, ehContaDeTeste);
            _menuAplicativo.AtualizarUltimaSincronizacao();
            // AbrirMenu is the intent extra the view model captured when it was created.
            if (_drawerViewModel.AbrirMenu)
            {
                _drawerLayout?.OpenDrawer(GravityCompat.Start);
            }
        }

        private void AtualizarRegistrosDeColaboradoresMulticontas()
            => TaskExceptions
                .TentarExecutar(_loginController.SincronizarMulticontas(() => { }, re => { }));

        /// <summary>
        /// Any exception is logged and 0 returned, so the agenda badge shows zero instead of
        /// breaking drawer setup.
        /// </summary>
        private int ObterQuantidadeDeEventosDaAgenda()
        {
            try
            {
                var filtro = FiltroDaAgenda.CriarFiltroDeBadgeDaAgenda();
                return AgendaService.ObterEventos(filtro).Count;
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(new Exception("Erro ao executar ObterQuantidadeDeEventosDaAgenda", e));
                return 0;
            }
        }

        /// <summary>
        /// Maps a drawer id to its screen or action; ids not listed do nothing. Pedidos receives
        /// RecarregarDados so its list can reload after a sync.
        /// </summary>
        private void AbrirTelaDoItemSelecionado(int id)
        {
            switch (id)
            {
                case Resource.Id.menuPedidos:
                    NavegarParaListagemPedidos.Executar(this, _drawerViewModel.RecarregarDados);
                    break;

                case Resource.Id.menuClientes:
                    ListagemClientes.Apresentar(this);
                    break;

                case Resource.Id.menuRepresentada:
                    // Industry companies see the product list in place of the represented
                    // companies list.
                    if (Sessao.sessao.EmpresaLogada.IsIndustria)
                        TaskExceptions.TentarExecutar(ListagemDeProduto.ApresentarAsync(this));
                    else
                    {
                        ListagemRepresentadas.Apresentar(this);
                    }
                    break;

                case Resource.Id.menuAgenda:
                    ListagemAgenda.Apresentar(this);
                    break;

                case Resource.Id.menuRelatorios:
                    Relatorios.Apresentar(this);
                    break;

                case Resource.Id.menuSistemaOnline:
                    TaskExceptions.TentarExecutar(AbrirSistemaOnlineAsync());
                    break;

                case Resource.Id.menuPlanos:
                    AbrirActivityPlanosEPagamentos();
                    break;

                case Resource.Id.menuOpcoes:
                    Opcoes.Opcoes.Apresentar(this);
                    break;

                case Resource.Id.menuNovidades:
                    TaskExceptions.TentarExecutar(AbrirActivityNovidadesAsync());
                    break;

                case Resource.Id.menuCompartilharApp:
                    AbrirPlayStore();
                    break;

                case Resource.Id.menuFaleConosco:
                    FaleConosco.FaleConosco.Apresentar(this);
                    break;

                case Resource.Id.menuAtualizarDadosApp:
                    AtualizarDadosDoApp();
                    break;
            }
        }

        /// <summary>
        /// The version cut-off check comes first: when it reports the cut-off date has passed, its
        /// alert is shown and no sync starts.
        /// </summary>
        private void AtualizarDadosDoApp()
        {
            var alertaDeVersaoDoAplicativo = new ServicoVerificacaoVersaoSOAndroid(this);
            var extrapolouDataDeCorte = alertaDeVersaoDoAplicativo.VerificaSeExtrapolouDataDeCorteDaVersaoEExibeAlerta();
            if (extrapolouDataDeCorte)
                return;

            AtualizarDados();
            // Refreshes the last-sync label at once; ResultadoSincronizarDados refreshes it again
            // when the sync ends.
            _menuAplicativo.AtualizarUltimaSincronizacao();
        }

        private async Task AbrirSistemaOnlineAsync()
        {
            // The address is built from the company slug; if no activity can open it, the
            // ActivityNotFoundException is only logged.
            var url = await ObterUrlDaAplicacao.ExecutarAsync($"/{Sessao.sessao.EmpresaLogada.Slug}/");
            var intent = UtilsAndroid.CriarAberturaUrl(url);
            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        private async Task AbrirActivityNovidadesAsync()
        {
            // IsEquivalentTo matches the exact runtime type, so nothing opens when this activity
            // is already the news WebView.
            if (GetType().IsEquivalentTo(typeof(WebViewActivity)))
                return;

            // The URL lookup runs through AppTask.Run; a blank or null URL opens nothing.
            var url = await AppTask.Run(() => _novidadeGateway.ObterUrl());
            if (!string.IsNullOrWhiteSpace(url))
            {
                if (GetType().IsEquivalentTo(typeof(WebViewActivity)))
                    return;

                var intent = new Intent(this, typeof(WebViewActivity));
                intent.PutExtra("Url", url);
                intent.PutExtra("Titulo", string.Empty);
                // Launched through the registered launcher, so a Result.Ok return marks the news
                // as read.
                _activityResultLauncherWebViewNovidades.Launch(intent);
            }
        }

        private void AtualizarDados()
        {
            // Set before the lifecycle check, so the flag stays true even when the sync is skipped
            // because the activity isn't resumed.
            _drawerViewModel.RecarregarDados = true;
            
            if (Lifecycle.CurrentState != Lifecycle.State.Resumed)
                return;

            // Orientation stays locked while the sync fragment runs; ResultadoSincronizarDados
            // releases it.
            this.BloquearOrientacao();
            SincronizacaoFragment.ApresentarModoSincronizar(this)
                .AoFinalizarSincronizacaoComResultado += 
                    (sender, args) => ResultadoSincronizarDados(args.Resultado);
        }
        
        /// <summary>
        /// Handles each sync outcome. The three account statuses route to login-screen prompts,
        /// other failures show the message, and success schedules event notifications and returns
        /// to Pedidos.
        /// </summary>
        public void ResultadoSincronizarDados(ResultadoSincronizacao resultado)
        {
            this.LiberarOrientacao();
            switch (resultado.Status)
            {
                case StatusSincronizacao.ErroLogin:
                    new NavegarParaTelaDeLoginPresenter(this).SolicitarAtualizacaoDaSenha();
                    break;

                case StatusSincronizacao.PerdeuAcesso:
                    new NavegarParaTelaDeLoginPresenter(this).InformarPerdaDeAcesso();
                    break;

                case StatusSincronizacao.EmpresaBloqueada:
                    new NavegarParaTelaDeLoginPresenter(this).InformarColaboradorBloqueado(resultado.Mensagem);
                    break;

                default:
                    if (resultado.Status != StatusSincronizacao.Sucesso)
                    {
                        this.MostrarMensagemErro(resultado.Mensagem);
                    }
                    else
                    {
                        AlarmeDeEventosService.Make(this, false).AgendarNotificacoes();

                        // OnClick runs while RecarregarDados is still true, so Pedidos opens with
                        // a reload requested; the flag is cleared only afterwards and stays true
                        // after any failure.
                        OnClick(Resource.Id.menuPedidos);
                        _drawerViewModel.RecarregarDados = false;
                    }
                    break;
            }

            // Runs for every status, so the label and the local completion broadcast happen even
            // after errors.
            _menuAplicativo.AtualizarUltimaSincronizacao();
            LocalBroadcastManager.GetInstance(this)
                .SendBroadcast(new Intent(Sincronizador.EventoSincronizacaoConcluida));
        }

        /// <summary>
        /// Unlike OnClick, this always stores the selection, including action ids, and does not
        /// close the drawer.
        /// </summary>
        protected void AbrirNovaRota(int route)
        {
            _drawerViewModel.SalvarItemSelecionado(route);
            AbrirTelaDoItemSelecionado(route);
        }

        /// <summary>
        /// Tries the store app through the market scheme first; if no activity handles it, falls
        /// back to the store's web page.
        /// </summary>
        internal void AbrirPlayStore()
        {
            try
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("market://details?id=" + PackageName)));
            }
            catch (ActivityNotFoundException)
            {
                StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + PackageName)));
            }
        }

        /// <summary>
        /// Default no-op; subclasses override it to give the floating button an action.
        /// </summary>
        public virtual void AcaoFloatActionButton()
        {
            //ignorado
        }

        /// <summary>
        /// Exported under this name so Java-side code can call it; true means the notification
        /// permission is missing.
        /// </summary>
        [Java.Interop.Export("AppDevePedirParaEnviarNotificacoes")]
        public bool AppDevePedirParaEnviarNotificacoes()
        {
            return !PermissoesAplicativoFactory.Make(this).PossuiPermissaoDeNotificacoes();
        }

        /// <summary>
        /// Entry point for drawer clicks. The listed ids are actions rather than screens, so their
        /// selection is not stored and the highlight stays on the current screen. Every id then
        /// closes the drawer and navigates.
        /// </summary>
        public void OnClick(int id)
        {
            switch (id)
            {
                case Resource.Id.menuCompartilharApp:
                case Resource.Id.menuSistemaOnline:
                case Resource.Id.menuPlanos:
                case Resource.Id.menuNovidades:
                case Resource.Id.menuAtualizarDadosApp:
                    //n realiza processamento nesss item
                    break;
                default:
                    _drawerViewModel.SalvarItemSelecionado(id);
                    break;
            }

            FecharMenu();
            AbrirTelaDoItemSelecionado(id);
        }

        public void OnCarregarEmpresa(int empresaId)
        {
            _menuAplicativo.MudarEmpresaComId(empresaId);
        }

        public void OnMessage()
        {
            // Opens the help article in the system browser; the task's failures go to
            // TentarExecutar.
            TaskExceptions.TentarExecutar(AbrirCentralDeAjuda());
        }

        private async Task AbrirCentralDeAjuda()
        {
            await Xamarin.Essentials.Browser.OpenAsync(
                new System.Uri("https://ajuda.suporte.example/hc/pt-br/articles/360017307713-Configurações-recomendadas"),
                new Xamarin.Essentials.BrowserLaunchOptions
                {
                    LaunchMode = Xamarin.Essentials.BrowserLaunchMode.SystemPreferred,
                    TitleMode = Xamarin.Essentials.BrowserTitleMode.Show,
                    PreferredToolbarColor = System.Drawing.Color.AliceBlue,
                    PreferredControlColor = System.Drawing
                        .Color.Violet
                });
        }

        private void OnActivityResultWebViewNovidades(Intent intent, Android.App.Result result)
        {
            // Only Result.Ok marks news as read; any other result leaves the unread count
            // unchanged.
            if (result == Android.App.Result.Ok)
            {
                MarcarNovidadesComoLidas();
            }
        }

        private void MarcarNovidadesComoLidas()
        {
            _novidadeGateway.MarcarComoLidas();
        }

        /// <summary>
        /// Subclasses insert their content into the conteudoPrincipal frame of whichever layout
        /// OnCreate set, so this must be called after base.OnCreate.
        /// </summary>
        protected void AdicionarConteudoPrincipal(View conteudoPrincipalView)
        {
            var viewGroup = FindViewById<FrameLayout>(Resource.Id.conteudoPrincipal);
            viewGroup.AddView(conteudoPrincipalView);
        }

        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            // Each call schedules a background task that waits one second and loads the
            // collaborator, then runs the expiry alert use case against this menu; the return
            // value doesn't wait for it.
            TaskExceptions.TentarExecutar(
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    var colaboradorLogado = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);

                    // The presenter touches the menu and views, so this part is marshalled back to
                    // the UI thread.
                    RunOnUiThread(() =>
                    {
                        var presenter = new ExibirAlertaDeVencimentoPresenter(this, menu, EmpresaIsCliente());
                        MostrarAlertaDeVencimentoUsecaseFactory.Make(colaboradorLogado, presenter).Executar();
                    });
                }));

            return base.OnPrepareOptionsMenu(menu);
        }

        private bool EmpresaIsCliente()
        {
            // If any exception is thrown while reading the session company, the result is false.
            try
            {
                var empresaLogada = Sessao.sessao.EmpresaLogada;
                return empresaLogada.IsCliente;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // The home button opens the drawer only when the side menu exists; otherwise
                    // this case does nothing.
                    if (ExibirMenuLateral)
                    {
                        _drawerLayout.OpenDrawer(GravityCompat.Start);
                    }
                    break;
                // The trial item in the options menu opens the same plans flow as the drawer
                // entry.
                case Resource.Id.trial:
                    AbrirActivityPlanosEPagamentos();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void AbrirActivityPlanosEPagamentos()
        {
            // Skipped when the current activity is already AlertaDeVencimentoActivity, so it isn't
            // stacked again. Otherwise the use case decides, through the drawer presenter, whether
            // to show the alert screen or open the payment page.
            if (GetType().IsEquivalentTo(typeof(AlertaDeVencimentoActivity)))
                return;

            var colaboradorLogado = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            var presenter = new ExibirAlertaDeVencimentoDrawerPresenter(this, Sessao.sessao.EmpresaLogada.Slug);
            MostrarAlertaDeVencimentoUsecaseFactory.Make(colaboradorLogado, presenter).Executar();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // _menuAplicativo exists only with the side menu, so activities without it skip the
            // version check and the news sync.
            if (_menuAplicativo != null)
            {
                ValidarVersaoDoAplicativo();
                TaskExceptions.TentarExecutar(SincronizarNovidadeAsync());
            }
        }

        /// <summary>
        /// Cancellations and request failures are ignored silently and other exceptions are logged,
        /// so OnResume never throws from here.
        /// </summary>
        private void ValidarVersaoDoAplicativo()
        {
            try
            {
                MostrarVersaoDisponivelSeNecessario();
            }
            catch (Exception ex) when ((ex is OperationCanceledException) || (ex is FalhaNaRequisicaoException))
            {
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        private void MostrarVersaoDisponivelSeNecessario()
        {
            var deviceContext = new AndroidDeviceContext(this);

            // SdkInt is an int-backed enum, so GetHashCode yields the API level number; the
            // returned pair is whether to update and the store URL, both handed to the menu.
            var (deveAtualizarOApp, urlGooglePlay) = new ServicoVerificacaoVersaoSO(
                PlataformaEnum.Android, Android.OS.Build.VERSION.SdkInt.GetHashCode(),
                ConfiguracaoVerificacaoSOGatewaySQLiteFactory.Make()
            ).DeveAtualizarOApp(deviceContext.VersaoAplicativo);

            _menuAplicativo.ConfigurarAtualizarApp(deveAtualizarOApp, urlGooglePlay);
        }

        /// <summary>
        /// After the news sync finishes, the entry is shown if a URL exists; nothing here ever
        /// hides it.
        /// </summary>
        private async Task SincronizarNovidadeAsync()
        {
            var connectivity = new ConexaoInternet(ApplicationContext);
            await SincronizarNovidadeSeNecessarioUseCaseFactory.Make(connectivity).ExecutarAsync();
            AdicionarNovidadesAoMenu();
        }

        private void AdicionarNovidadesAoMenu()
        {
            bool existeUrlNovidade = !string.IsNullOrWhiteSpace(_novidadeGateway.ObterUrl());
            if (existeUrlNovidade)
            {
                _menuAplicativo.ExibirMenuNovidades();
            }
        }

        /// <summary>
        /// _drawerLayout is assigned only in ConfigurarMenuLateral.
        /// </summary>
        protected void FecharMenu()
        {
            _drawerLayout.CloseDrawer(GravityCompat.Start);
        }
    }
}
