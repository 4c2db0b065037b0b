/*
 * Runs the product catalog screen for one order. It lists products by tab, category and search
 * text, lets the user change item quantities, and validates and saves the order. OnCreate wires
 * the views and starts CarregarDados, which builds a CatalogoProdutosController and keeps it in a
 * CatalogoProdutosAndroidViewModel; the rest of the code reaches both through the _controller and
 * _viewModel properties. A quantity change is applied to its item at once, while the order model
 * is updated in throttled batches. Saving, opening an item and similar actions first await
 * _tcsThrottle so they see the latest applied batch. Results from item editing come back through
 * activity result launchers and the static ModeloPedidoAtualizado, which is applied once and then
 * cleared.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using AndroidX.Core.Content.Resources;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Camera;
using App.Droid.Extensions;
using App.Droid.Politicas.Sugestoes;
using App.Droid.Pedidos;
using App.Droid.Pedidos.EdicaoItemPedidoPacote;
using App.Droid.Presenters;
using App.Droid.SaldoFlex;
using App.Droid.SaldoFlex.Presenters;
using App.Droid.SaldoFlex.Usecases;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using Core.Administrativo.RecursosBeta;
using Core.Categorias;
using Core.CondicoesDePagamento;
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Threading;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Factories;
using Core.PoliticasComerciais.Usecases;
using Core.Pedidos;
using Core.Pedidos.CatalogoProdutos;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.TabelaPrecoZerada;
using Core.Produtos;
using Core.SaldoFlex.UI.Presenters;
using Core.SaldoFlex.UI.Usecases;
using Google.Android.Material.AppBar;
using Google.Android.Material.Tabs;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using ZXing.Mobile;
using ActivityResultCodes = Android.App.Result;

namespace App.Droid.Produtos
{
    /// <summary>
    /// Orientation and KeyboardHidden are listed in ConfigurationChanges, so rotating the device
    /// does not recreate the activity. Android calls OnConfigurationChanged instead, which is why
    /// that override clears caches and sets _mudouOrientacao rather than relying on OnCreate and
    /// the saved bundle.
    /// </summary>
    [Activity(Label = "Catálogo", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    public class CatalogoProdutos : AppCompatActivity
    {
        /// <summary>
        /// Both launchers are registered in OnCreate, before the activity reaches the started
        /// state, as AndroidX requires for result registration. Each sends its result to the
        /// matching OnActivityResultAdicionarProduto or OnActivityResultAlterarItemPedido handler.
        /// </summary>
        private AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherAdicionarProduto;
        private AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherAlterarItemPedido;

        private Pedido _pedido;
        private CategoriaViewStruct _categoriaSelecionada;
        private VisibilidadeRentabilidadePresenter _visibilidadeRentabilidadePresenter;

        private TextView _saldoFlex;
        private AppCompatImageView _indicadorSaldoFlex;
        private TextView _totalPedidoFlex;
        private TextView _quantidadeTotalFlex;

        /// <summary>
        /// OnConfigurationChanged sets this flag. ExibirMensagemDoCatalogo reads it and then resets
        /// it, so the empty-list message is forced into view once after a configuration change even
        /// when records exist.
        /// </summary>
        private bool _mudouOrientacao = false;
        private bool _pesquisandoAgora = false;
        private bool _fechouActivity = false;
        /// <summary>
        /// This is true only after state was restored from a bundle. While it is true,
        /// RealizarBusca skips searching and AtualizarAdapterDaListagem scrolls back to
        /// _posicaoDoUltimoItemVisivel. AtualizarCatalogo resets it to false after the first
        /// non-empty listing.
        /// </summary>
        private bool _activityReconstruiuSeuEstado = false;
        /// <summary>
        /// OnPause writes the first visible adapter position here, and the value goes through the
        /// bundle under "PosicaoDoUltimoItemVisivel". Because it is an adapter position, section
        /// header rows count toward it.
        /// </summary>
        private int _posicaoDoUltimoItemVisivel = 0;

        /// <summary>
        /// OnDestroy sets this public flag. The background footer update in AtualizarRodape checks
        /// it, together with IsFinishing, before posting work to a destroyed activity.
        /// </summary>
        public bool EstaSendoDestruida = false;
        /// <summary>
        /// Request code for the camera permission prompt. OnRequestPermissionsResult ignores
        /// results that carry any other code.
        /// </summary>
        private const int RequestCodePermissaoDaCamera = 100;
        /// <summary>
        /// The bundle key is the constant's own name, produced by nameof, so the write in
        /// OnSaveInstanceState and the read in CarregarDadosDoBundle always use the same key.
        /// </summary>
        private const string EstaComAFragmentDeCategoriaAberta = nameof(EstaComAFragmentDeCategoriaAberta);
        /// <summary>
        /// True while the category filter fragment is shown. During that time Home is ignored and
        /// the app bar stays hidden, and the flag is saved in the bundle so a rebuilt activity
        /// hides the app bar again.
        /// </summary>
        private bool _estaComAFragmentDeCategoriaAberta = false;

        private TabLayout _tabLayoutCatalogo;
        private RelativeLayout _rodape;
        internal RecyclerView _listagemCatalogo;
        internal CatalogoProdutosAdapter _catalogoProdutosAdapter;
        private RecyclerViewMargin _ultimoItemDecorationUtilizado;

        private EditText _campoPesquisa;
        private RelativeLayout _painelPesquisa;
        private Button _botaoClear;
        private TextView _quantidadeTotal;
        private TextView _valorTotal;
        private TextView _mensagemCatalogo;
        private LinearLayout _blankStateCatalogo;
        private TextView _textoProximaAbaBlankState;
        private IMenuItem _botaoSalvar;
        private IMenuItem _itemMenuModoCatalogo;
        private IMenuItem _itemMenuModoListagem;
        private IMenuItem _itemMenuModoVisualizacaoUnica;
        private bool _possuiAcessoAoSaldoFlex;
        private Button _botaoCodigoDeBarras;
        private AppBarLayout _appBarLayout;

        private IAlertView _alertView;

        /// <summary>
        /// Both flags come from beta feature checks in CarregarDados. The optimized-loading flag is
        /// passed to the adapter. The on-demand flag picks the policy path used after quantity
        /// batches and decides whether the footer is refreshed after returning from item editing.
        /// </summary>
        internal bool _deveUtilizarCarregamentoOtimizadoDoCatalogo;
        internal bool _deveCarregarSugestoesDeDescontosSobDemanda;

        /// <summary>
        /// This returns null until CarregarDados has created _androidViewModel. Code that can run
        /// before that point, such as OnDestroy, FecharCatalogoDeProdutos and
        /// ControllerLimparCache, checks for null or uses the null-conditional operator.
        /// </summary>
        public CatalogoProdutosController? _controller
        {
            get
            {
                return _androidViewModel?.ObterController();
            }
        }

        /// <summary>
        /// The null-forgiving access throws NullReferenceException if this property is read before
        /// CarregarDados assigns _androidViewModel.
        /// </summary>
        private CatalogoProdutosViewModel _viewModel
        {
            get
            {
                return _androidViewModel!.ObterCatalogoProdutosViewModel();
            }
        }

        /// <summary>
        /// Because the field is static, every instance shares it. CarregarDados and
        /// OnActivityResultAlterarItemPedido apply a non-null value to the controller and then
        /// reset it to default, so each value is consumed once.
        /// </summary>
        public static Core.Pedidos.Modelo.ModeloPedido ModeloPedidoAtualizado;

        /// <summary>
        /// CarregarDados sets this at its very end. Until then OnOptionsItemSelected passes every
        /// menu item straight to the base class and ignores it.
        /// </summary>
        private bool _jaCarregouDados = false;

        private CatalogoProdutosAndroidViewModel _androidViewModel;
        private string _ultimaPesquisa = string.Empty;
        private AtualizarPoliticasDeDescontoDoPedido _atualizarPoliticasDeDescontoDoPedido;
        private PagerSnapHelper _pagerSnapHelper;
        private bool _estaSalvandoOCatalogo;
        private ProgressBar _progressBarTotais;
        /// <summary>
        /// AtualizarPoliticasDeDescontoDoPedidoSomenteQuandoAbrirTelaPelaPrimeiraVez reads this
        /// flag and clears it on its first call.
        /// </summary>
        private bool _telaEstaSendoAbertaPelaPrimeiraVez = true;
        /// <summary>
        /// Null until the first quantity change. Each change replaces it with a new source, and the
        /// batch that AlterouQuantidade applies completes it. Save and open actions await its Task
        /// so they run against the applied model.
        /// </summary>
        private TaskCompletionSource<object> _tcsThrottle;
        /// <summary>
        /// This source is passed by ref to ContextExtensions.Throttle, so the helper can swap it on
        /// each call.
        /// </summary>
        private CancellationTokenSource _ctsBotoes = new CancellationTokenSource();
        /// <summary>
        /// Holds pending quantity changes keyed by item ID. A later change for the same item
        /// overwrites the earlier one, so a batch keeps only the last quantity. For example,
        /// setting item 7 to 2 and then to 5 leaves one entry with quantity 5.
        /// </summary>
        private ConcurrentDictionary<int, (ItemCatalogo ic, decimal q)> _produtosAlterados = new ConcurrentDictionary<int, (ItemCatalogo itemCatalogo, decimal quantidade)>();

        /// <summary>
        /// The order of steps matters: the search field must exist before the bundle is restored
        /// into it, and the toolbar must be configured before ConfigurarExibicaoDaAppBar can hide
        /// _appBarLayout.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.CatalogoProdutos);
            // Registration runs before the session check, so the launchers exist even if setup
            // stops there.
            RegistrarCallbacksActivityResultLauncher();
            // When VerificarSessao returns false, the method returns here, and none of the view
            // setup or data loading below takes place.
            if (!this.VerificarSessao()) return;

            ConfigurarToolbarEAppBar();

            _mensagemCatalogo = FindViewById<TextView>(Resource.Id.mensagem);

            ConfigurarCampoDePesquisa();
            ConfigurarBotaoDoCodigoDeBarras();
            _botaoClear = (Button) FindViewById(Resource.Id.buttonClear);
            _botaoClear.Visibility = ViewStates.Invisible;
            _botaoClear.Click += BotaoClearClicado;

            _rodape = FindViewById<RelativeLayout>(Resource.Id.rodape);
            // On phones the footer gets a fixed height from the altura_rodape_catalogo dimension.
            // On tablets it keeps the height set in the layout.
            if (!UtilsAndroid.EstaUsandoTablet(this)) _rodape.LayoutParameters.Height = Resources.GetDimensionPixelSize(Resource.Dimension.altura_rodape_catalogo);

            _listagemCatalogo = FindViewById<RecyclerView>(Resource.Id.listagem);
            _tabLayoutCatalogo = FindViewById<TabLayout>(Resource.Id.tab_layout);
            _blankStateCatalogo = FindViewById<LinearLayout>(Resource.Id.blankState);
            _blankStateCatalogo.FindViewById<LinearLayout>(Resource.Id.buttonBlankState).Click += BotaoProsseguirVendaGuiada;
            _textoProximaAbaBlankState = _blankStateCatalogo.FindViewById<TextView>(Resource.Id.textBlankState);

            _listagemCatalogo.Visibility = ViewStates.Visible;
            _tabLayoutCatalogo.Visibility = ViewStates.Visible;
            _painelPesquisa.Visibility = ViewStates.Visible;

            ConfigurarAbasDoCatalogo();
            // The scroll listener receives ExibirMensagemExcedeuLimiteProdutos as a callback, so
            // scrolling can show the record-limit toast.
            _listagemCatalogo.AddOnScrollListener(new CatalogoProdutoOnScrollListener(this, ExibirMensagemExcedeuLimiteProdutos));

            // On recreation the saved search text, scroll position and fragment flag are restored.
            // This happens before CarregarDados runs, so the first listing can respect them.
            if (savedInstanceState != null)
            {
                CarregarDadosDoBundle(savedInstanceState);
            }

            ConfigurarExibicaoDaAppBar();

            _alertView = AlertViewFactory.Make();

            // CarregarDados is started without being awaited, so OnCreate returns before the data
            // is loaded. Until it finishes, _controller stays null and _jaCarregouDados stays
            // false.
            TaskExceptions.TentarExecutar(CarregarDados());
        }

        private void RegistrarCallbacksActivityResultLauncher()
        {
            _activityResultLauncherAdicionarProduto =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultAdicionarProduto);

            _activityResultLauncherAlterarItemPedido =
                this.RegistrarCallbackActivityResultLauncher(OnActivityResultAlterarItemPedido);
        }

        /// <summary>
        /// The keys read here match the ones written in OnSaveInstanceState. Missing keys fall back
        /// to 0, false or an empty string.
        /// </summary>
        private void CarregarDadosDoBundle(Bundle savedInstanceState)
        {
            _posicaoDoUltimoItemVisivel = savedInstanceState.GetInt("PosicaoDoUltimoItemVisivel");
            _pesquisandoAgora = savedInstanceState.GetBoolean("PesquisaAberta", false);
            // The TextChanged handler is detached while the saved text is written back, so
            // restoring the text does not start RealizarBusca. The handler is attached again right
            // after.
            _campoPesquisa.TextChanged -= TextoPesquisaAlterado;
            _campoPesquisa.Text = savedInstanceState.GetString("PesquisaAtual") ?? string.Empty;
            _campoPesquisa.TextChanged += TextoPesquisaAlterado;
            _ultimaPesquisa = savedInstanceState.GetString("UltimaPesquisa") ?? string.Empty;
            _estaComAFragmentDeCategoriaAberta = savedInstanceState.GetBoolean(EstaComAFragmentDeCategoriaAberta);
            _activityReconstruiuSeuEstado = true;
        }

        /// <summary>
        /// Suggestions are turned off on the search input. Any editor action, such as the
        /// keyboard's search or done key, only hides the keyboard.
        /// </summary>
        private void ConfigurarCampoDePesquisa()
        {
            _painelPesquisa = FindViewById<RelativeLayout>(Resource.Id.campo_pesquisa);
            _campoPesquisa = (EditText) FindViewById(Resource.Id.pesquisa_input);
            _campoPesquisa.SetRawInputType(InputTypes.ClassText | InputTypes.TextFlagNoSuggestions);
            _campoPesquisa.TextChanged += TextoPesquisaAlterado;
            _campoPesquisa.FocusChange += FocoPesquisaAlterado;
            _campoPesquisa.EditorAction += (o, args) => FecharTecladoPesquisa();
        }

        /// <summary>
        /// Builds the controller from a device context, a minimum-value presenter, the "PedidoID"
        /// extra, 3000 and the on-demand flag, then obtains the view model and awaits its
        /// initialization. After that it loads the order, decides flex access and the view mode,
        /// and performs the first listing and footer update.
        /// </summary>
        private async Task CarregarDados()
        {
            _atualizarPoliticasDeDescontoDoPedido = AtualizarPoliticasDeDescontoDoPedidoFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            // When the intent carries no "PedidoID" extra, default for int gives 0.
            var pedidoId = Intent.GetIntExtra("PedidoID", default);

            _deveCarregarSugestoesDeDescontosSobDemanda = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileCarregarSugestoesDeDescontosSobDemanda();
            
            var controller = new CatalogoProdutosController(new AndroidDeviceContext(this),
                new ModalValorMinimoPresenter(this), pedidoId, 3000, _deveCarregarSugestoesDeDescontosSobDemanda);

            // The lambda is the factory for a new CatalogoProdutosAndroidViewModel. From here on
            // the code reads the controller through _controller, which means whichever controller
            // that view model holds.
            _androidViewModel = ViewModelProviderFactoryGetViewModel.ObterViewModel<CatalogoProdutosAndroidViewModel>(this,
                () => new CatalogoProdutosAndroidViewModel(
                    controller,
                    CatalogoProdutosViewModelFactory.Make())
            );

            await _androidViewModel.InicializarAsync();

            // A model left in the static field by an earlier item edit is applied before the order
            // is read, and then cleared.
            if (ModeloPedidoAtualizado != null)
            {
                _controller.AtualizarModelo(ModeloPedidoAtualizado);
                ModeloPedidoAtualizado = default;
            }

            _pedido = _controller.GetPedido();
            // Flex access must be known before ObterProgressBarEIndicadorDeRentabilidade and
            // ObterDetalheCatalogo, because both pick their views by this flag.
            _possuiAcessoAoSaldoFlex = Core.SaldoFlex.Usecases.PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(_pedido);
            _deveUtilizarCarregamentoOtimizadoDoCatalogo = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileUtilizarCarregamentoOtimizadoDoCatalogo();

            ObterProgressBarEIndicadorDeRentabilidade();

            AssinarEventoDePoliticasAtualizadas();

            // This is paired with NotificarCatalogoFinalizado in ControllerLimparCache.
            PoliticaSugestoesIconeCatalogo.NotificarCatalogoIniciado();

            // Phones always start in Listagem. Tablets also do when the logged collaborator's
            // GuiaAndroidAbrirCatalogo is set. Otherwise the controller's current mode is kept.
            if (ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId).GuiaAndroidAbrirCatalogo || !UtilsAndroid.EstaUsandoTablet(this))
            {
                _controller.TipoVisualizacao = TipoVisualizacaoCatalogo.Listagem;
            }

            // The footer views are looked up in ObterDetalheCatalogo before AtualizarRodape posts
            // totals to them.
            RecarregarCatalogo();
            ObterDetalheCatalogo();
            AtualizarRodape();

            _jaCarregouDados = true;
        }

        /// <summary>
        /// Only one footer variant is configured. AtualizarRodapeComPedidoAtualizado checks the
        /// same flag, so it writes only to the fields found in the chosen branch.
        /// </summary>
        private void ObterDetalheCatalogo()
        {
            if (_possuiAcessoAoSaldoFlex)
            {
                ObterDetalhesCatalogoComSaldoFlex();

                return;
            }

            ObterDetalhesCatalogoSemSaldoFlex();
        }

        private void ObterDetalhesCatalogoSemSaldoFlex()
        {
            FindViewById<RelativeLayout>(Resource.Id.rodape).Visibility = ViewStates.Visible;
            _quantidadeTotal = FindViewById<TextView>(Resource.Id.textQuantidadeTotal);
            _valorTotal = FindViewById<TextView>(Resource.Id.textValorTotal);
        }

        private void ObterProgressBarEIndicadorDeRentabilidade()
        {
            // The parent is chosen by the flex flag, so the totals progress bar and the
            // profitability icon come from the footer that is actually visible.
            var tipoDoParent = _possuiAcessoAoSaldoFlex ? Resource.Id.paiDoIndicadorDeRentabilidadeComSaldoFlex : Resource.Id.paiDoIndicadorDeRentabilidade;
            LinearLayout pai = FindViewById<LinearLayout>(tipoDoParent);

            _progressBarTotais = pai.FindViewById<ProgressBar>(Resource.Id.progressbar_totais);
            _progressBarTotais.Indeterminate = true;
            _visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePresenter(pai.FindViewById<ImageView>(Resource.Id.img), true, false);
        }

        private void ObterDetalhesCatalogoComSaldoFlex()
        {
            FindViewById<RelativeLayout>(Resource.Id.detalheCatalogoComSaldoFlex).Visibility = ViewStates.Visible;
            _saldoFlex = FindViewById<TextView>(Resource.Id.saldoFlex);
            _indicadorSaldoFlex = FindViewById<AppCompatImageView>(Resource.Id.imageview_indicadorSaldoFlex);
            _totalPedidoFlex = FindViewById<TextView>(Resource.Id.textValorTotalComSaldoFlex);
            _quantidadeTotalFlex = FindViewById<TextView>(Resource.Id.textQuantidadeTotalComSaldoFlex);
            // Tapping the flex panel computes the details in the background. It shows the quote
            // dialog when the order is not yet Gerado and the order dialog once it is.
            FindViewById<ViewGroup>(Resource.Id.linearlayoutSaldoFlex).Click += (_, _) =>
            {
                if (!_pedido.Gerado)
                {
                    TaskExceptions.TentarExecutar(ApresentarDialogDetalhesSaldoFlexCatalogoOrcamentoAsync());
                    return;
                }

                TaskExceptions.TentarExecutar(ApresentarDialogDetalhesSaldoFlexCatalogoPedidoAsync());
            };
        }

        private async Task ApresentarDialogDetalhesSaldoFlexCatalogoPedidoAsync()
        {
            var viewState = await AppTask.Run(() => ObterDetalhesSaldoFlexPedidoUseCase.Executar(_controller.ObterPedidoParaCalcularSaldoFlex()));
            // The dialog is shown only if the activity is still at least Started after the
            // background work, so a stopped or finished activity does not try to show it.
            if (!Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Started)) return;
            DialogDetalhesSaldoFlexPedido.Make(viewState).Show(SupportFragmentManager, null);
        }

        private async Task ApresentarDialogDetalhesSaldoFlexCatalogoOrcamentoAsync()
        {
            var viewState = await AppTask.Run(() => ObterDetalhesSaldoFlexCatalogoOrcamentoUseCase.Executar(_controller.ObterPedidoParaCalcularSaldoFlex()));
            if (!Lifecycle.CurrentState.IsAtLeast(AndroidX.Lifecycle.Lifecycle.State.Started)) return;
            DetalheSaldoFlexCatalogoOrcamento.Make(viewState).Show(SupportFragmentManager, null);
        }

        private void ConfigurarBotaoDoCodigoDeBarras()
        {
            _botaoCodigoDeBarras = FindViewById<Button>(Resource.Id.botaoDoCodigoDeBarras);

            // PackageManager.FeatureCamera refers to a back-facing camera. Without one, the button
            // is removed from the layout and gets no click handler.
            if (DispositivoNaoPossuiCameraTraseira())
            {
                _botaoCodigoDeBarras.Visibility = ViewStates.Gone;
                return;
            }

            var iconLeitura = ResourcesCompat.GetDrawable(Resources, Resource.Drawable.ic_leitura_codigo_barras, null);
            // The icon is tinted with cinza_escuro_visao using SrcIn and used as the button
            // background.
            iconLeitura.SetColorFilter(new PorterDuffColorFilter(this.ObterCor(Resource.Color.cinza_escuro_visao), PorterDuff.Mode.SrcIn));
            _botaoCodigoDeBarras.Background = iconLeitura;
            _botaoCodigoDeBarras.Click += async (_, _) => await VerificarPermissaoDaCameraEAbrirLeitorDeCodigoDeBarras();
        }

        private bool DispositivoNaoPossuiCameraTraseira()
        {
            // When PackageManager is null, this returns false, so the barcode button stays
            // visible.
            return this.PackageManager is {} packageManager && !packageManager.HasSystemFeature(PackageManager.FeatureCamera);
        }

        private void ConfigurarExibicaoDaAppBar()
        {
            if (_estaComAFragmentDeCategoriaAberta)
            {
                OcultarAppBarLayout();
            }
        }

        private void OcultarAppBarLayout()
        {
            if (_appBarLayout == null) return;
            _appBarLayout.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// SelecionarCategoria calls this again to rebind the toolbar as the support action bar
        /// after the category fragment closes.
        /// </summary>
        private void ConfigurarToolbarEAppBar()
        {
            AndroidX.AppCompat.Widget.Toolbar myToolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.my_toolbar);
            myToolbar.OverflowIcon.SetColorFilter(new PorterDuffColorFilter(this.ObterCor(Resource.Color.cinza_escuro_visao), PorterDuff.Mode.SrcIn));
            SetSupportActionBar(myToolbar);

            _appBarLayout = FindViewById<AppBarLayout>(Resource.Id.appbarlayout);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black_24dp);
        }

        private void AssinarEventoDePoliticasAtualizadas()
        {
            // OnDestroy removes this subscription through DesassinarEventoDePoliticasAtualizadas,
            // so a controller that outlives the activity during a configuration change stops
            // calling AtualizarRodape on it.
            _controller.PoliticasAtualizadas += AtualizarRodape;
        }

        private void DesassinarEventoDePoliticasAtualizadas()
        {
            if (_controller == null) return;
            _controller.PoliticasAtualizadas -= AtualizarRodape;
        }

        /// <summary>
        /// Without camera permission, this only sends the request. The scanner then opens from
        /// OnRequestPermissionsResult once the user answers.
        /// </summary>
        private async Task VerificarPermissaoDaCameraEAbrirLeitorDeCodigoDeBarras()
        {
            var permissoesAplicativo = PermissoesAplicativoFactory.Make(this);

            if (!permissoesAplicativo.PossuiPermissaoParaAcessarCamera())
            {
                permissoesAplicativo.SolicitarPermissaoParaAcessarCamera(RequestCodePermissaoDaCamera);
            }
            else
            {
                await AbrirLeitorCodigoDeBarras();
            }
        }

        public override void OnRequestPermissionsResult(int requestCode, [GeneratedEnum] string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (requestCode != RequestCodePermissaoDaCamera) return;

            if (NaoConcedeuPermissao(grantResults))
            {
                // After a denial, ShouldShowRequestPermissionRationale returning false means the
                // system will not show the prompt again. Only in that case is the dialog shown
                // that points to the app settings; otherwise nothing happens.
                if (!ActivityCompat.ShouldShowRequestPermissionRationale(this, Android.Manifest.Permission.Camera))
                {
                    MostrarDialogDePermissaoDaCamera();
                }
            }
            else
            {
                AbrirLeitorCodigoDeBarras();
            }
        }

        /// <summary>
        /// Any Denied entry counts as a refusal. An empty array gives false, so the scanner is
        /// opened.
        /// </summary>
        private bool NaoConcedeuPermissao(IEnumerable<Permission> grantResults)
        {
            return grantResults.Any(permission => permission == Permission.Denied);
        }

        private void MostrarDialogDePermissaoDaCamera()
        {
            var dialogConfigurarPermissao = new CustomDialog(
                this,
                TipoDialog.SimNao,
                "Atenção",
                "Para utilizar o leitor de código de barras é necessário conceder permissão de acesso a câmera do seu dispositivo.");
            dialogConfigurarPermissao.FindViewById<Button>(Resource.Id.button_nao).Text = "Fechar";
            dialogConfigurarPermissao.FindViewById<Button>(Resource.Id.button_sim).Text = "Permitir";
            dialogConfigurarPermissao.Show();

            // "Permitir" opens the app's system settings and leaves the dialog open. "Fechar"
            // dismisses it.
            dialogConfigurarPermissao.BotaoClicado += (botao) =>
            {
                switch (botao)
                {
                    case TipoBotao.Sim:
                        ExibeIntentDeDetalhesDoApp();
                        break;
                    case TipoBotao.Nao:
                        dialogConfigurarPermissao.Dismiss();
                        break;
                }
            };
        }

        /// <summary>
        /// The package: URI built from PackageName points the settings screen at this app. NewTask
        /// starts the screen as its own task.
        /// </summary>
        private void ExibeIntentDeDetalhesDoApp()
        {
            var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
            intent.AddFlags(ActivityFlags.NewTask);

            var uri = Android.Net.Uri.FromParts("package", PackageName, null);
            intent.SetData(uri);
            StartActivity(intent);
        }

        /// <summary>
        /// Adds the scanner layout to its container and hides the app bar, then runs a ZXing scan
        /// with a custom resolution selector. A scanned code is written into the search field.
        /// Errors are logged and reported, and the finally block restores the app bar and hides the
        /// layout whether or not the scan succeeded.
        /// </summary>
        private async Task AbrirLeitorCodigoDeBarras()
        {
            var container = FindViewById<CoordinatorLayout>(Resource.Id.container_codigo_barras);
            var layout = LayoutInflater.FromContext(this)
                .Inflate(Resource.Layout.layout_codigo_barras, container, false);

            try
            {
                container.AddView(layout);
                OcultarAppBarLayout();

                MobileBarcodeScanner.Initialize(Application);
                MobileBarcodeScannerBase scanner = new CustomMobileBarcodeScanner
                {
                    TopText = "Posicione o código de barras na linha vermelha até que a imagem fique o mais nítida possível"
                };

                var options = new MobileBarcodeScanningOptions();
                options.CameraResolutionSelector = SelecionarAResolucaoMaisBaixaDeAcordoComAProporcaoDaTela;

                ZXing.Result result = await scanner.Scan(options);

                // A null result, as from a cancelled scan, leaves the search unchanged. Otherwise
                // setting Text raises TextChanged, which runs the search for the scanned code.
                if (result != null)
                {
                    _campoPesquisa.Text = result.Text;
                    _campoPesquisa.Focusable = true;
                }
            }
            catch (Exception e)
            {
                var dados = new Dictionary<string, string>
                {
                    {"tela", "CatalogoProdutos"},
                    {"metodo", "AbrirLeitorCodigoDeBarras"}
                };

                DevLogGateway.LogarErro(e, dados);
                await _alertView.ExibirMensagem("Não foi possível utilizar a câmera", "Não conseguimos utilizar a câmera do seu dispositivo. Favor tente novamente.", "Ok");
            }
            finally
            {
                _appBarLayout.Visibility = ViewStates.Visible;
                layout.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Picks the resolution whose aspect ratio is closest to the screen's long side divided by
        /// its short side, breaking ties by how close its height is to the long side. Example:
        /// portrait 1080x2340 gives a target of about 2.167. Both 1920x1080 and 1280x720 give
        /// 1.778; height gaps are 1260 and 1620, so 1920x1080 wins.
        /// </summary>
        public CameraResolution SelecionarAResolucaoMaisBaixaDeAcordoComAProporcaoDaTela(List<CameraResolution> availableResolutions)
        {
            var height = DeviceDisplay.MainDisplayInfo.Orientation == Xamarin.Essentials.DisplayOrientation.Portrait
                ? DeviceDisplay.MainDisplayInfo.Height
                : DeviceDisplay.MainDisplayInfo.Width;

            var width = DeviceDisplay.MainDisplayInfo.Orientation == Xamarin.Essentials.DisplayOrientation.Portrait
                ? DeviceDisplay.MainDisplayInfo.Width
                : DeviceDisplay.MainDisplayInfo.Height;

            // DeviceDisplay reports its sizes as doubles, so this division keeps the fraction.
            var targetRatio = height / width;
            var targetHeight = height;

            // A camera ratio is computed as Width over Height, which puts the long side on top,
            // the same as the target. An empty list makes FirstOrDefault return null.
            return availableResolutions
                .Select(r => new { Resolution = r, aspectRatio = (double) r.Width / r.Height })
                .Select(a => new { a, aspectRatioDiff = Math.Abs(a.aspectRatio - targetRatio) })
                .Select(a => new { a, heightDiff = Math.Abs(a.a.Resolution.Height - targetHeight) })
                .OrderBy(a => a.a.aspectRatioDiff)
                .ThenBy(a => a.heightDiff)
                .Select(a => a.a.a.Resolution)
                .FirstOrDefault();
        }

        /// <summary>
        /// Called from the scroll listener. It shows a short toast with the controller's
        /// LimiteDeRegistros once the limit has been reached.
        /// </summary>
        private void ExibirMensagemExcedeuLimiteProdutos()
        {
            if (_controller.NaoAtingiuLimiteDeRegistros())
                return;
            var mensagem = string.Format(Resources.GetString(Resource.String.mensagem_excedeu_limite_produtos), _controller.LimiteDeRegistros);
            Toast.MakeText(this, mensagem, ToastLength.Short)?.Show();
        }

        /// <summary>
        /// Scrolls the horizontal list by one third of the display width, for example 400 px on a
        /// display 1200 px wide.
        /// </summary>
        private void AnimarScrollModoUnico()
        {
            var size = new Point();
            WindowManager.DefaultDisplay.GetSize(size);
            var width = size.X;
            _listagemCatalogo.SmoothScrollBy(width /3,0);
        }

        /// <summary>
        /// Rebuilds the list for the current mode. Catalogo uses 2 columns, Listagem uses 1 column,
        /// and the default case (ProdutoUnico) uses 1 horizontal row with page snapping. Each mode
        /// gets its own margins and item layout.
        /// </summary>
        private void AtualizarAdapterDaListagem()
        {
            int numeroDeColunasDeProdutos;
            Rect margemListagemCatalogo;
            int layoutDoProduto;

            switch (_controller.TipoVisualizacao)
            {
                case TipoVisualizacaoCatalogo.Catalogo:
                    numeroDeColunasDeProdutos = 2;
                    margemListagemCatalogo = new Rect(20, 0, 0, 40);
                    layoutDoProduto = Resource.Layout.catalogo_produto;
                    // The grid modes detach any PagerSnapHelper left over from an earlier
                    // ProdutoUnico view, so the list scrolls freely again.
                    _pagerSnapHelper?.AttachToRecyclerView(null);
                    break;

                case TipoVisualizacaoCatalogo.Listagem:
                    numeroDeColunasDeProdutos = 1;
                    margemListagemCatalogo = new Rect(10, 0, 10, 0);
                    layoutDoProduto = Resource.Layout.catalogo_produto_listagem;
                    _pagerSnapHelper?.AttachToRecyclerView(null);
                    break;

                default:
                    numeroDeColunasDeProdutos = 1;
                    margemListagemCatalogo = new Rect(40, 20, 20, 60);
                    layoutDoProduto = Resource.Layout.catalogo_produto;
                    // The fling listener is cleared first because PagerSnapHelper throws
                    // IllegalStateException if the RecyclerView already has one, which includes
                    // the one set by an earlier helper.
                    _pagerSnapHelper = new PagerSnapHelper();
                    _listagemCatalogo.SetOnFlingListener(null);
                    _pagerSnapHelper.AttachToRecyclerView(_listagemCatalogo);
                    if (_controller.AbaSelecionada != TipoDaAbaSelecionadaCatalogo.Todos)
                        _listagemCatalogo.Post(AnimarScrollModoUnico);
                    break;
            }

            // The item layout can change between modes, so the recycled view pool is cleared to
            // keep views inflated from the old layout from being reused.
            LimparRecycleView();

            var adapter = CriarEConfigurarAdapter(layoutDoProduto);
            var layoutManager = ConfigurarLayoutManager(numeroDeColunasDeProdutos, adapter, margemListagemCatalogo);

            // After a restore, the list scrolls back to the saved first visible position. The
            // scroll itself is marshalled to the UI thread.
            if (_activityReconstruiuSeuEstado)
            {
                AppTask.Run(() =>
                {
                    Task.Delay(RequestCodePermissaoDaCamera);
                    RunOnUiThread(() =>
                    {
                        layoutManager.ScrollToPosition(_posicaoDoUltimoItemVisivel);
                    });
                });
            }

            ConfiguraSeBotaoSalvarPodeSerClicado();
        }

        /// <summary>
        /// The grid runs horizontally only in ProdutoUnico. The span lookup comes from the
        /// sectioned adapter, which lets section rows differ from product rows.
        /// </summary>
        private GridLayoutManagerQueAguentaBugDoAndroidEmDevicesSamsung ConfigurarLayoutManager(int numeroDeColunasDeProdutos, SectionedGridRecyclerViewAdapter adapter, Rect margemListagemCatalogo)
        {
            var layoutManager = new GridLayoutManagerQueAguentaBugDoAndroidEmDevicesSamsung(this, numeroDeColunasDeProdutos, _listagemCatalogo)
            {
                Orientation = _controller.TipoVisualizacao == TipoVisualizacaoCatalogo.ProdutoUnico ? GridLayoutManager.Horizontal : GridLayoutManager.Vertical
            };

            layoutManager.SetSpanSizeLookup(new SectionedSpanSizeLookup(adapter, layoutManager));

            _listagemCatalogo.SetLayoutManager(layoutManager);

            // The previous decoration is removed before the new one is added, so margins do not
            // pile up each time the mode changes.
            _listagemCatalogo.RemoveItemDecoration(_ultimoItemDecorationUtilizado);
            _ultimoItemDecorationUtilizado = new RecyclerViewMargin(margemListagemCatalogo, adapter);
            _listagemCatalogo.AddItemDecoration(_ultimoItemDecorationUtilizado);

            _listagemCatalogo.SetAdapter(adapter);

            return layoutManager;
        }

        /// <summary>
        /// Save is enabled exactly when an adapter is attached. This runs from both
        /// OnCreateOptionsMenu and AtualizarAdapterDaListagem, because either one can happen first;
        /// the null-conditional covers a menu that has not been created yet.
        /// </summary>
        private void ConfiguraSeBotaoSalvarPodeSerClicado()
        {
            var possuiProdutosAdicionados = _listagemCatalogo.GetAdapter() != null;
            _botaoSalvar?.SetEnabled(possuiProdutosAdicionados);
        }

        private void LimparRecycleView()
        {
            _listagemCatalogo.GetRecycledViewPool().Clear();
        }

        /// <summary>
        /// The section icon is set only in ProdutoUnico and stays 0 in every other mode. The
        /// onboarding layout likewise depends on the mode.
        /// </summary>
        private SectionedGridRecyclerViewAdapter CriarEConfigurarAdapter(int layoutDoProduto)
        {
            var layoutDoOnboarding = _controller.TipoVisualizacao == TipoVisualizacaoCatalogo.ProdutoUnico
                ? Resource.Layout.catalogo_produto_onboarding_modo_unico
                : Resource.Layout.catalogo_produto_onboarding;

            var icone = 0;
            if (_controller.TipoVisualizacao == TipoVisualizacaoCatalogo.ProdutoUnico)
            {
                switch (_controller.AbaSelecionada)
                {
                    case TipoDaAbaSelecionadaCatalogo.Reposicao:
                        icone = Resource.Drawable.favoritos;
                        break;
                    case TipoDaAbaSelecionadaCatalogo.Promocoes:
                        icone = Resource.Drawable.ico_ofertas;
                        break;
                    case TipoDaAbaSelecionadaCatalogo.Destaques:
                        icone = Resource.Drawable.ico_produtosParaLiquidar;
                        break;
                    default:
                        break;
                }
            }

            // The inner product adapter is created once per activity and then reused. Later calls
            // only switch its layout and reload its products.
            if (_catalogoProdutosAdapter is null)
            {
                var validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase = ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCaseFactory.Make();
                // The zero-price blocking setting is read once, then passed to the adapter
                // together with the use case it came from.
                var setarValoresApenasParaBlankPNegativo = validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase.ObterConfiguracaoParaBloquearVendaProdutosComPrecoZerado();

                _catalogoProdutosAdapter = new CatalogoProdutosAdapter(this, _controller, layoutDoProduto, _deveUtilizarCarregamentoOtimizadoDoCatalogo,
                                                                       _androidViewModel.ObterCatalogoProdutosViewModel().VerificarSeProdutoPossuiEstoqueDisponivel,
                                                                       _androidViewModel.ObterCatalogoProdutosViewModel().ObterEstoqueDoProduto,
                                                                       _controller.TipoVisualizacao == TipoVisualizacaoCatalogo.Listagem,
                                                                       setarValoresApenasParaBlankPNegativo,
                                                                       validarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase);
            }

            CarregarProdutosENotificarMudancasAoAdapter(layoutDoProduto);

            // A new onboarding adapter wraps the shared inner adapter on every rebuild.
            var catalogoProdutosAdapter = new CatalogoProdutosComOnboardingAdapter(this, _controller, _listagemCatalogo, _catalogoProdutosAdapter, layoutDoOnboarding, icone);

            // Reposicao gets a single section at position 0 with the favorites title. The title
            // goes in the third argument for ProdutoUnico and in the fifth argument otherwise.
            if (_controller.AbaSelecionada == TipoDaAbaSelecionadaCatalogo.Reposicao)
            {
                if (_controller.TipoVisualizacao == TipoVisualizacaoCatalogo.ProdutoUnico)
                {
                    catalogoProdutosAdapter.SetSections(new[] { new Section(0, default, Resources.GetString(Resource.String.titulo_favoritos), string.Empty, string.Empty) });
                }
                else
                {
                    catalogoProdutosAdapter.SetSections(new[] { new Section(0, default, string.Empty, string.Empty, Resources.GetString(Resource.String.titulo_favoritos)) });
                }
            }
            else
            {
                catalogoProdutosAdapter.SetSections(CriarSecoesPorPoliticaDoProduto(_controller.BuscarTodosProdutos(), icone).ToArray());
            }

            return catalogoProdutosAdapter;
        }

        /// <summary>
        /// The layout and the price-display flag are updated before the products are loaded, so the
        /// reload uses the current mode. NotifyDataSetChanged then redraws the list.
        /// </summary>
        private void CarregarProdutosENotificarMudancasAoAdapter(int layoutDoProduto)
        {
            var exibirValorDoProduto = _controller.TipoVisualizacao == TipoVisualizacaoCatalogo.Listagem;

            _catalogoProdutosAdapter.AtualizarLayoutDoProduto(layoutDoProduto);
            _catalogoProdutosAdapter.AtualizarValorExibindoListagem(exibirValorDoProduto);
            _catalogoProdutosAdapter.CarregarProdutos();
            _catalogoProdutosAdapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// Starts a section at each product that shows a policy for the first time. Example:
        /// headers A, A, B, A give sections at indexes 0 (A) and 2 (B); the later A adds nothing.
        /// </summary>
        private List<Section> CriarSecoesPorPoliticaDoProduto(List<Produto> produtos, int icone)
        {
            var secoes = new List<Section>();
            var politicasIds = new HashSet<int>();

            for (int i = 0; i < produtos.Count; i++)
            {
                var produto = produtos.ElementAt(i);
                var politica = produto.HeaderDoCatalogo;

                // The loop stops at the first product with no header, so products after it get no
                // sections, even ones that have headers.
                if (politica is null) break;

                if (!politicasIds.Contains(politica.ID))
                {
                    secoes.Add(
                        new Section(
                            i,
                            icone,
                            politica.Nome,
                            _controller.FormatarQuantidadesDeDiasParaTerminarPolitica(produto),
                            _controller.FormatarQuantidadeDeProdutosDaPolitica(produto))
                   );

                    politicasIds.Add(politica.ID);
                }
            }

            return secoes;
        }

        /// <summary>
        /// Returning false without calling base keeps a dropped event from ever reaching the views.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            if (DeveInterromperEventoDeToque(ev)) return false;
            return base.DispatchTouchEvent(ev);
        }

        private bool DeveInterromperEventoDeToque(MotionEvent ev)
        {
            if (EventoDeToqueEhInvalido(ev)) return true;
            if (EstaTocandoNaTelaComMaisDeUmDedo(ev)) return true;

            return false;
        }

        private bool EventoDeToqueEhInvalido(MotionEvent ev)
        {
            // Any action value not named in MotionEventActions is treated as invalid and dropped.
            return !Enum.IsDefined(typeof(MotionEventActions), ev.Action);
        }

        private bool EstaTocandoNaTelaComMaisDeUmDedo(MotionEvent ev)
        {
            return ev.Action == MotionEventActions.PointerDown || ev.Action == MotionEventActions.Pointer2Down
                || ev.Action == MotionEventActions.Pointer3Down;
        }

        /// <summary>
        /// Stops scrolling, clears the caches and records the selected tab in the controller. The
        /// three filtered tabs also reset the category and the search, and then the product cache
        /// is cleared and the catalog reloaded.
        /// </summary>
        private void SelecionarAba(object sender, TabLayout.TabSelectedEventArgs e)
        {
            _blankStateCatalogo.Visibility = ViewStates.Gone;
            var itemSelecionado = e.Tab;
            _listagemCatalogo.StopScroll();
            ControllerLimparCache();

            // The tab position is cast straight to the enum, so the order of tabs built in
            // ConfigurarAbasDoCatalogo must match the enum values.
            switch ((TipoDaAbaSelecionadaCatalogo)itemSelecionado.Position)
            {
                case TipoDaAbaSelecionadaCatalogo.Promocoes:
                    _controller.AbaSelecionada = TipoDaAbaSelecionadaCatalogo.Promocoes;
                    _textoProximaAbaBlankState.Text = Resources.GetString(Resource.String.navegarParaAba_catalogoProdutosVendidos);
                    ResetarCategoria();
                    // ResetarPesquisa sets Text, which raises TextChanged and can run
                    // RealizarBusca before the reload at the end of this method.
                    ResetarPesquisa();
                    break;

                case TipoDaAbaSelecionadaCatalogo.Reposicao:
                    _controller.AbaSelecionada = TipoDaAbaSelecionadaCatalogo.Reposicao;
                    _textoProximaAbaBlankState.Text = Resources.GetString(Resource.String.navegarParaAba_produtosComOferta);
                    ResetarCategoria();
                    ResetarPesquisa();
                    break;

                case TipoDaAbaSelecionadaCatalogo.Destaques:
                    _controller.AbaSelecionada = TipoDaAbaSelecionadaCatalogo.Destaques;
                    _textoProximaAbaBlankState.Text = Resources.GetString(Resource.String.navegarParaAba_catalogoBasico);
                    ResetarCategoria();
                    ResetarPesquisa();
                    break;

                case TipoDaAbaSelecionadaCatalogo.Todos:
                    _controller.AbaSelecionada = TipoDaAbaSelecionadaCatalogo.Todos;
                    break;
            }
            _controller.LimparCacheDosProdutos();
            RecarregarCatalogo();
        }

        private void ResetarCategoria()
        {
            _controller.FiltroCategoriaSelecionado = FiltroCategoria.Todas;
            _categoriaSelecionada = null;
        }

        private void ResetarPesquisa()
        {
            _campoPesquisa.Text = string.Empty;
            _campoPesquisa.ClearFocus();
        }

        /// <summary>
        /// Four tabs are added and the first is selected. TabSelected is subscribed only
        /// afterwards, so this initial selection does not call SelecionarAba before the controller
        /// exists.
        /// </summary>
        private void ConfigurarAbasDoCatalogo()
        {
            _tabLayoutCatalogo.AddTab(_tabLayoutCatalogo.NewTab(), true);
            _tabLayoutCatalogo.AddTab(_tabLayoutCatalogo.NewTab(), false);
            _tabLayoutCatalogo.AddTab(_tabLayoutCatalogo.NewTab(), false);
            _tabLayoutCatalogo.AddTab(_tabLayoutCatalogo.NewTab(), false);
            _tabLayoutCatalogo.TabSelected += SelecionarAba;

            var catalogoBasico = CriarTextViewDasAbas(Resource.String.titulo_catalogo_produtos_abas_favoritos);
            var catalogoOfertas = CriarTextViewDasAbas(Resource.String.titulo_catalogo_produtos_abas_produtos_liquidar);
            var catalogoProdutosParaLiquidar = CriarTextViewDasAbas(Resource.String.titulo_catalogo_produtos_abas_produtos_vendidos);
            var catalogoMaisVendidos = CriarTextViewDasAbas(Resource.String.titulo_catalogo_produtos_abas_ofertas);

            // The titles are assigned to positions out of creation order. Which title a position
            // shows is set only here, while SelecionarAba maps positions to enum values.
            _tabLayoutCatalogo.GetTabAt(1).SetCustomView(catalogoBasico);
            _tabLayoutCatalogo.GetTabAt(2).SetCustomView(catalogoOfertas);
            _tabLayoutCatalogo.GetTabAt(3).SetCustomView(catalogoProdutosParaLiquidar);
            _tabLayoutCatalogo.GetTabAt(0).SetCustomView(catalogoMaisVendidos);
        }

        private TextView CriarTextViewDasAbas(int resourceId)
        {
            // Each tab title is inflated from custom_tab_layout with no parent and styled as 10 sp
            // bold text.
            var textView = (TextView)LayoutInflater.From(this)?.Inflate(Resource.Layout.custom_tab_layout, null);
            textView.SetText(resourceId);
            textView.SetTextSize(ComplexUnitType.Sp, 10);
            textView.SetTypeface(null, TypefaceStyle.Bold);
            return textView;
        }

        /// <summary>
        /// Records the first visible position so OnSaveInstanceState can store it. A missing list
        /// is logged, and a layout manager that is not a GridLayoutManager leaves the old value in
        /// place.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            if (_listagemCatalogo == null)
            {
                DevLogGateway.LogarErro(new FalhaInesperadaException("Falha no OnPause do CatalogoProutos: O _listagemCatalogo é nulo"));
                return;
            }

            var linearLayoutManager = _listagemCatalogo.GetLayoutManager() as GridLayoutManager;

            if (linearLayoutManager == null)
                return;

            _posicaoDoUltimoItemVisivel = linearLayoutManager.FindFirstVisibleItemPosition();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (!_jaCarregouDados)
                return base.OnOptionsItemSelected(item);

            switch (item.ItemId)
            {
                // Home does nothing while the category fragment is open.
                case Android.Resource.Id.Home:
                    if (!_estaComAFragmentDeCategoriaAberta) FecharCatalogoDeProdutos();
                    break;
                case Resource.Id.catalogo_visualizacao:
                    AlterarModoVisualizacao(TipoVisualizacaoCatalogo.Catalogo);
                    break;
                case Resource.Id.listagem_visualizacao:
                    AlterarModoVisualizacao(TipoVisualizacaoCatalogo.Listagem);
                    break;
                case Resource.Id.carrosel_visualizacao:
                    AlterarModoVisualizacao(TipoVisualizacaoCatalogo.ProdutoUnico);
                    break;
                case Resource.Id.categorias:
                    ChamarFiltroDeCategorias();
                    break;
                case Resource.Id.catalogo_adicionar_produto:
                    AdicionarNovoProduto();
                    break;
                case Resource.Id.catalogo_salvar:
                    BotaoSalvarClicado();
                    break;
                // The four size options are accepted here but change nothing.
                case Resource.Id.catalogo_visualizacao_lista_pequena:
                    break;
                case Resource.Id.catalogo_visualizacao_lista_grande:
                    break;
                case Resource.Id.catalogo_visualizacao_individual_pequena:
                    break;
                case Resource.Id.catalogo_visualizacao_individual_grande:
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Lists the categories for the logged company's plan and the order's client and
        /// represented company, turns them into a tree and shows the filter fragment with the
        /// current selection. The app bar is hidden until SelecionarCategoria runs.
        /// </summary>
        private void ChamarFiltroDeCategorias()
        {
            var categorias = ListarCategoriasUsecaseFactory
                .Make(Sessao.sessao.EmpresaLogada.ID)
                .Executar(Sessao.sessao.EmpresaLogada.Plano, _pedido.ClienteID, _pedido.RepresentadaID);
            var categoriasTratadas = new GerarArvoreDeCategoria().Executar(categorias);
            CategoriasFiltroCatalogoFragment.Apresentar(categoriasTratadas, SupportFragmentManager, _categoriaSelecionada);
            _estaComAFragmentDeCategoriaAberta = true;
            OcultarAppBarLayout();
        }

        /// <summary>
        /// The icons are refreshed before the adapter is rebuilt for the new mode.
        /// </summary>
        private void AlterarModoVisualizacao(TipoVisualizacaoCatalogo modo)
        {
            _controller.TipoVisualizacao = modo;
            AjustarIconesModoVisualizacao();
            AtualizarAdapterDaListagem();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.catalogo_de_produtos_menu, menu);
            _botaoSalvar = menu.FindItem(Resource.Id.catalogo_salvar);
            ConfiguraSeBotaoSalvarPodeSerClicado();
            menu.FindItem(Resource.Id.categorias).SetVisible(true);

            _itemMenuModoCatalogo = menu.FindItem(Resource.Id.catalogo_visualizacao);
            _itemMenuModoCatalogo.Icon.SetColorFilter(new PorterDuffColorFilter(this.ObterCor(Resource.Color.cinza_escuro_visao), PorterDuff.Mode.SrcIn));

            _itemMenuModoListagem = menu.FindItem(Resource.Id.listagem_visualizacao);
            _itemMenuModoListagem.Icon.SetColorFilter(new PorterDuffColorFilter(this.ObterCor(Resource.Color.cinza_escuro_visao), PorterDuff.Mode.SrcIn));

            _itemMenuModoVisualizacaoUnica = menu.FindItem(Resource.Id.carrosel_visualizacao);
            _itemMenuModoVisualizacaoUnica.Icon.SetColorFilter(new PorterDuffColorFilter(this.ObterCor(Resource.Color.cinza_escuro_visao), PorterDuff.Mode.SrcIn));
            AjustarIconesModoVisualizacao();

            IMenuItem botaoAdicionarProduto = menu.FindItem(Resource.Id.catalogo_adicionar_produto);
            var sessao = Sessao.sessao;
            var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(sessao.ColaboradorId);

            // Users who are not administrators do not see the add-product item.
            if (!colaborador.Administrador)
                botaoAdicionarProduto.SetVisible(false);

            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// All three mode icons are hidden first. On tablets only, the icon for the next mode in
        /// the cycle Listagem, Catalogo, ProdutoUnico, Listagem is shown again, so one tap moves to
        /// that mode.
        /// </summary>
        private void AjustarIconesModoVisualizacao()
        {
            _itemMenuModoCatalogo.SetVisible(false);
            _itemMenuModoListagem.SetVisible(false);
            _itemMenuModoVisualizacaoUnica.SetVisible(false);

            if (!UtilsAndroid.EstaUsandoTablet(this)) return;

            switch (_controller.TipoVisualizacao)
            {
                case TipoVisualizacaoCatalogo.Listagem:
                    _itemMenuModoCatalogo.SetVisible(true);
                    break;
                case TipoVisualizacaoCatalogo.Catalogo:
                    _itemMenuModoVisualizacaoUnica.SetVisible(true);
                    break;
                case TipoVisualizacaoCatalogo.ProdutoUnico:
                    _itemMenuModoListagem.SetVisible(true);
                    break;
            }
        }

        /// <summary>
        /// RegistroID 0 opens the editor for a new product. The result comes back through
        /// OnActivityResultAdicionarProduto.
        /// </summary>
        private void AdicionarNovoProduto()
        {
            var intent = new Intent(this, typeof(EdicaoProduto));
            intent.PutExtra("RegistroID", 0);
            intent.PutExtra("RepresentadaID", _pedido.RepresentadaID);
            intent.PutExtra("Catalogo", true);

            _activityResultLauncherAdicionarProduto.Launch(intent);
        }

        /// <summary>
        /// Adapts the PoliticasAtualizadas event signature to the parameterless overload.
        /// </summary>
        private void AtualizarRodape(object sender, PoliticasAtualizadasEventArgs args) => AtualizarRodape();

        /// <summary>
        /// Shows the totals progress bar, then refreshes the view model on a background task.
        /// Unless the activity is being destroyed or finishing, it writes the footer back on the
        /// main thread.
        /// </summary>
        private void AtualizarRodape()
        {
            try
            {
                ExibirBarraDeProgressoDosTotais();
                TaskExceptions.TentarExecutar(AppTask.Run(() =>
                        {
                            _controller.AtualizarDadosDaViewModel(_viewModel);

                            if (EstaSendoDestruida || IsFinishing) return;
                            _controller.Context.RunOnMainThread(() => {
                                AtualizarRodapeComPedidoAtualizado();
                            });
                        }));
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
            }
        }

        /// <summary>
        /// Writes the totals to the flex footer or to the plain footer, following the same flag
        /// that ObterDetalheCatalogo used. Each view update is posted to that view, and then the
        /// progress bar is hidden and profitability is shown.
        /// </summary>
        private void AtualizarRodapeComPedidoAtualizado()
        {
            if (_possuiAcessoAoSaldoFlex)
            {
                _saldoFlex.Post(() => _saldoFlex.Text = _viewModel.TotalSaldoFlexFormatado);
                _indicadorSaldoFlex.Post(() => _indicadorSaldoFlex.SupportImageTintList = ObterCorDoSaldoFlexUseCase.ObterColorStateList(this, _viewModel.TotalSaldoFlex));
                _totalPedidoFlex.Post(() => _totalPedidoFlex.Text = _viewModel.ValorTotal);
                _quantidadeTotalFlex.Post(() => _quantidadeTotalFlex.Text = _viewModel.QuantidadeTotal);
            }
            else
            {
                _quantidadeTotal.Post(() => _quantidadeTotal.Text = _viewModel.QuantidadeTotal);
                _valorTotal.Post(() => _valorTotal.Text = _viewModel.ValorTotal);
            }

            EsconderBarraProgresso();
            DeterminarRentabilidadeDoPedido();
        }

        public void EsconderBarraProgresso()
        {
            _progressBarTotais.Post(() =>
            {
                _progressBarTotais.Visibility = ViewStates.Gone;
            });
        }

        /// <summary>
        /// Only the first call runs the discount policy update and clears the flag. Every later
        /// call returns the order it was given, unchanged.
        /// </summary>
        private IPedido AtualizarPoliticasDeDescontoDoPedidoSomenteQuandoAbrirTelaPelaPrimeiraVez(IPedido pedido)
        {
            if (_telaEstaSendoAbertaPelaPrimeiraVez)
            {
                _telaEstaSendoAbertaPelaPrimeiraVez = false;
                pedido = _atualizarPoliticasDeDescontoDoPedido.Executar(pedido);
            }
            return pedido;
        }

        /// <summary>
        /// An Indefinida profitability hides the indicator, and every other value shows it. Both
        /// run on the UI thread.
        /// </summary>
        private void DeterminarRentabilidadeDoPedido()
        {
            RentabilidadeEnum rentabilidade = _controller.ObterModeloPedido().Rentabilidade;

            if (rentabilidade == RentabilidadeEnum.Indefinida)
            {
                RunOnUiThread(() => _visibilidadeRentabilidadePresenter?.EsconderRentabilidade(rentabilidade));
                return;
            }

            RunOnUiThread(() => _visibilidadeRentabilidadePresenter?.MostrarRentabilidade(rentabilidade));
        }

        /// <summary>
        /// The null-conditional lets this run before CarregarDados has found the progress bar.
        /// </summary>
        public void ExibirBarraDeProgressoDosTotais()
        {
             _progressBarTotais?.Post(() => _progressBarTotais.Visibility = ViewStates.Visible);
        }

        /// <summary>
        /// The trimmed search text is passed along with the callbacks the controller uses to show
        /// the products or the message.
        /// </summary>
        private void RecarregarCatalogo()
        {
            var pesquisa = _campoPesquisa.Text.Trim();
            _controller.CarregarListagem(pesquisa, AtualizarCatalogo, ExibirMensagemDoCatalogo, EsconderMensagemDoCatalogo);
        }

        private void AtualizarCatalogo(IEnumerable<Produto> registros, string pesquisa)
        {
            EsconderMensagemDoCatalogo();
            // When the field has already been cleared but a result arrives for a non-empty search,
            // that result is stale and is dropped.
            if (string.IsNullOrWhiteSpace(_campoPesquisa.Text) && !string.IsNullOrWhiteSpace(pesquisa)) return;

            if (_controller.BuscarTodosProdutos().Any())
            {
                _blankStateCatalogo.Visibility = ViewStates.Gone;
                AtualizarAdapterDaListagem();
                _activityReconstruiuSeuEstado = false;
                _listagemCatalogo.Visibility = ViewStates.Visible;
                return;
            }

            if (string.IsNullOrWhiteSpace(pesquisa) && _categoriaSelecionada is null)
            {
                switch (_controller.AbaSelecionada)
                {
                    case TipoDaAbaSelecionadaCatalogo.Promocoes:
                        MostrarMensagemDeListagemVazia(Resource.String.catalogo_mostrar_mensagem_listagem_de_ofertas_vazia, Resource.Drawable.ico_alert_grande_laranja);
                        break;
                    case TipoDaAbaSelecionadaCatalogo.Destaques:
                        MostrarMensagemDeListagemVazia(Resource.String.catalogo_mostrar_mensagem_listagem_de_produtosLiquidar_vazia, Resource.Drawable.ico_alert_grande_gray);
                        break;
                    case TipoDaAbaSelecionadaCatalogo.Reposicao:
                        MostrarMensagemDeListagemVazia(Resource.String.catalogo_mostrar_mensagem_listagem_de_produtosVendidos_vazia, Resource.Drawable.ico_alert_grande_azul);
                        break;
                }
                return;
            }
            // Otherwise the empty-search message is formatted with the search text, and the app
            // bar is expanded so the message can be seen.
            ExibirMensagemDoCatalogo(string.Format(Resources.GetString(Resource.String.catalogo_mostrar_mensagem_listagem_vazia), pesquisa));

            _appBarLayout.SetExpanded(true);
        }

        private void MostrarMensagemDeListagemVazia(int descricaoId, int imagemId)
        {
            var defaultTextView = _blankStateCatalogo.FindViewById<TextView>(Resource.Id.blankStateTextDefault);
            var defaultImageView = _blankStateCatalogo.FindViewById<ImageView>(Resource.Id.imageViewBlankStateIconeDeAlerta);
            defaultTextView.Text = GetString(descricaoId);
            defaultImageView.SetImageResource(imagemId);
            _listagemCatalogo.Visibility = ViewStates.Gone;
            _blankStateCatalogo.Visibility = ViewStates.Visible;
        }

        private void BotaoProsseguirVendaGuiada(object sender, EventArgs e)
        {
            var posicaoAbaSelecionada = -1;

            switch (_controller.AbaSelecionada)
            {
                case TipoDaAbaSelecionadaCatalogo.Reposicao:
                    posicaoAbaSelecionada = (int)TipoDaAbaSelecionadaCatalogo.Promocoes;
                    break;
                case TipoDaAbaSelecionadaCatalogo.Destaques:
                    posicaoAbaSelecionada = (int)TipoDaAbaSelecionadaCatalogo.Todos;
                    break;
                case TipoDaAbaSelecionadaCatalogo.Promocoes:
                    posicaoAbaSelecionada = (int)TipoDaAbaSelecionadaCatalogo.Destaques;
                    break;
            }

            _tabLayoutCatalogo.GetTabAt(posicaoAbaSelecionada)?.Select();
        }

        /// <summary>
        /// The message replaces the list only when there are no current records or right after a
        /// configuration change. Otherwise the list stays visible.
        /// </summary>
        private void ExibirMensagemDoCatalogo(string mensagem)
        {
            if (_controller.RegistrosAtuais.Count == 0 || _mudouOrientacao)
            {
                _mudouOrientacao = false;
                _mensagemCatalogo.Text = mensagem;
                _mensagemCatalogo.Visibility = ViewStates.Visible;
                _listagemCatalogo.Visibility = ViewStates.Gone;
            }
            else
            {
                EsconderMensagemDoCatalogo();
            }
        }

        private void EsconderMensagemDoCatalogo()
        {
            _mensagemCatalogo.Visibility = ViewStates.Gone;
            _listagemCatalogo.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Back goes through the same confirmation as the Home button.
        /// </summary>
        public override void OnBackPressed()
        {
            FecharCatalogoDeProdutos();
        }

        /// <summary>
        /// When items were added, the user must confirm before the screen closes. Otherwise it
        /// closes at once without saving.
        /// </summary>
        private void FecharCatalogoDeProdutos()
        {
            if (_controller == null)
                return;
            if (_controller.BuscarItensAdicionados().Any())
            {
                var dialogVoltaCatalogo = new CustomDialog(
                    this,
                    TipoDialog.SimNao,
                    Resources.GetString(Resource.String.desejaMesmoSairCatalogo),
                    Resources.GetString(Resource.String.desejaMesmoSairCatalogo_descricao));

                dialogVoltaCatalogo.BotaoClicado += (TipoBotao botao) =>
                {
                    if (botao == TipoBotao.Sim)
                        FecharDialog();
                };

                dialogVoltaCatalogo.Show();
                return;
            }

            FecharDialog();
        }

        /// <summary>
        /// _fechouActivity keeps Finish from being called twice, for example when the confirmation
        /// fires after another close.
        /// </summary>
        private void FecharDialog()
        {
            _controller.FecharEdicaoCatalogo();
            if (!_fechouActivity)
            {
                _fechouActivity = true;
                Finish();
            }
        }

        private void BotaoSalvarClicado()
        {
            TaskExceptions.TentarExecutar(BotaoSalvarClicadoAsync());
        }

        /// <summary>
        /// The _estaSalvandoOCatalogo flag ignores repeated taps while a save is running. A
        /// progress dialog stays up from the start, and the finally block clears the flag so a
        /// failed or rejected save can be tried again.
        /// </summary>
        private async Task BotaoSalvarClicadoAsync()
        {
            if (_estaSalvandoOCatalogo) return;
            _estaSalvandoOCatalogo = true;

            var dialog = new CustomDialog(
                this,
                TipoDialog.Progresso,
                titulo: null,
                mensagem: Resources.GetString(Resource.String.catalogo_salvando));

            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();

            try
            {
                // Waits for the pending quantity batch. If a newer change replaces and cancels it
                // while waiting, the await throws, and the finally block still closes the dialog.
                if (_tcsThrottle != null)
                {
                    await _tcsThrottle.Task;
                }

                // The checks run in a fixed order: stock, flex balance, payment minimum, poor
                // profitability and zero-price items. The first one that fails returns and leaves
                // the screen open.
                if (!_controller.ValidarSaldoDisponivel())
                {
                    Toast.MakeText(this, "Quantidade maior que estoque disponível.", ToastLength.Long)?.Show();
                    return;
                }

                if (!_controller.ValidarSaldoFlex(new SaldoFlexInsuficientePresenter(this))) return;
                if (!_controller.ValidarValorMinimoCondicaoPagamento()) return;

                var (bloqueado, mensagem) = _controller.ValidarBloqueioDeItensComRentabilidadeRuim();

                if (bloqueado)
                {
                    TaskExceptions.TentarExecutar(_alertView.ExibirMensagem("Rentabilidade ruim", mensagem, "Ok"));
                    return;
                }

                if (_controller.ValidarBloqueioDeVendaQuandoTabelaDePrecoZerada())
                {
                    TaskExceptions.TentarExecutar(_alertView.ExibirMensagem("Itens com preço zerado", "Não é possível salvar o pedido pois existem itens com preço zerado.", "Ok"));
                    return;
                }

                // The save runs off the UI thread. The edit session is closed and the activity
                // finishes with Ok, handing back the Intent it was started with.
                await AppTask.Run(() => _controller.Salvar(false));

                _controller.FecharEdicaoCatalogo();
                _fechouActivity = true;
                SetResult(ActivityResultCodes.Ok, Intent);
                Finish();
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
                _estaSalvandoOCatalogo = false;
            }
        }

        /// <summary>
        /// Converts the product's index to an adapter position that counts the section rows. The
        /// refresh is posted only when that position is within ItemCount.
        /// </summary>
        public void AtualizarItemDoCatalogo(ItemCatalogo itemCatalogo)
        {
            var adapter = (SectionedGridRecyclerViewAdapter)_listagemCatalogo.GetAdapter();

            int indice = _controller.ObterIndiceDoProduto(itemCatalogo.Produto);
            int indiceConsiderandoSecao = adapter.ConvertPositionToPositionConsideringSections(indice);

            if (adapter.ItemCount > indiceConsiderandoSecao)
            {
                _listagemCatalogo.Post(() => adapter.NotifyItemChanged(indiceConsiderandoSecao));
            }
        }

        /// <summary>
        /// The recycled pool is cleared before the full refresh, so no cached view keeps data from
        /// before the edit.
        /// </summary>
        private void AtualizarTodasAsViewsDoCatalogo()
        {
            LimparRecycleView();
            ((SectionedGridRecyclerViewAdapter)_listagemCatalogo.GetAdapter()).NotifyDataSetChanged();
        }

        public void AbrirEdicaoDoItemPedido(Produto produto, bool mostrarGrades)
        {
            TaskExceptions.TentarExecutar(AbrirEdicaoDoItemPedidoAsync(produto, mostrarGrades));
        }

        /// <summary>
        /// Waits for the pending batch, gets or creates the catalog item and opens item editing.
        /// The item is serialized to JSON, and the promotion discount is formatted with
        /// CurrentUICulture. The result returns through _activityResultLauncherAlterarItemPedido.
        /// </summary>
        public async Task AbrirEdicaoDoItemPedidoAsync(Produto produto, bool mostrarGrades)
        {
            var dialog = new CustomDialog(
                this,
                TipoDialog.Progresso,
                titulo: null,
                mensagem: Resources.GetString(Resource.String.abrindoProduto));
            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();

            try
            {
                if (_tcsThrottle != null)
                {
                    await _tcsThrottle.Task;
                }
                ItemCatalogo itemCatalogo = _controller.CriarOuObterItemCatalogo(produto);
                ParametrosEdicaoItemPedido parametros = new ParametrosEdicaoItemPedido(
                    itemCatalogo.ItemPedido.ID,
                    produto.ID,
                    produto.RepresentadaID,
                    _controller.QuantidadeProdutoJaAdicionado(produto),
                    _controller.NaoPermiteDuplicarItensNoPedido(),
                    itemCatalogo.ItemPedido.GrupoGrades,
                    false,
                    mostrarGrades,
                    JsonConvert.SerializeObject(itemCatalogo.ItemPedido),
                    produto.PercentualDeDescontosDasPromocoes.ToString(CultureInfo.CurrentUICulture),
                    produto.TextoBotaoGrade,
                    _pedido.ID
                );

                EdicaoItemPedidoApresentar.Apresentar(this, _activityResultLauncherAlterarItemPedido, parametros, _controller);
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Waits for the pending quantity batch behind a progress dialog before calling the
        /// callback that opens the suggestions.
        /// </summary>
        public async Task AbrirPoliticaSugestoesAsync(Action abrirSugestoes)
        {
            var dialog = new CustomDialog(
                this,
                TipoDialog.Progresso,
                titulo: null,
                mensagem: Resources.GetString(Resource.String.abrindoProduto));
            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();

            try
            {
                if (_tcsThrottle != null)
                {
                    await _tcsThrottle.Task;
                }
                abrirSugestoes();
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
            }
        }

        public void AbrirCarrosselDeImagens(Produto produto)
        {
            TaskExceptions.TentarExecutar(AbrirCarrosselDeImagensAsync(produto));
        }

        /// <summary>
        /// Opens the product image viewer only after the pending quantity batch has been applied.
        /// </summary>
        private async Task AbrirCarrosselDeImagensAsync(Produto produto)
        {
            var dialog = new CustomDialog(
                this,
                TipoDialog.Progresso,
                titulo: null,
                mensagem: Resources.GetString(Resource.String.abrindoProduto));
            dialog.BarraDeProgressoIndeterminada = true;
            dialog.Show();

            try
            {
                if (_tcsThrottle != null)
                {
                    await _tcsThrottle.Task;
                }
                DetalheImagens.Apresentar(this, produto.ID);
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// A null category clears the filter. Any other value also becomes the controller's
        /// CategoriaSelecionada before its filter kind is chosen.
        /// </summary>
        public void SelecionarCategoria(CategoriaViewStruct categoriaSelecionada = null)
        {
            _estaComAFragmentDeCategoriaAberta = false;

            if (categoriaSelecionada is not null)
            {
                _categoriaSelecionada = categoriaSelecionada;
                _controller.CategoriaSelecionada = _categoriaSelecionada;
                // The category filter is cleared when the picked entry's name is the literal
                // "Selecionar todas"; the "no category" entry (ID -1) keeps only products without
                // one; any other entry filters by that category.
                _controller.FiltroCategoriaSelecionado = categoriaSelecionada.Nome == "Selecionar todas"
                    ? FiltroCategoria.Todas
                    : categoriaSelecionada.ID == CatalogoProdutosController.IdFiltroProdutoSemCategoria
                        ? FiltroCategoria.SemCategoria
                        : FiltroCategoria.CategoriasSelecionadas;
            }
            else
            {
                _categoriaSelecionada = null;
                _controller.FiltroCategoriaSelecionado = FiltroCategoria.Todas;
            }

            // After the fragment closes, the toolbar is rebound and the app bar is shown expanded.
            // The first tab is selected, and the catalog reloads with the new filter.
            ConfigurarToolbarEAppBar();
            _appBarLayout.Visibility = ViewStates.Visible;
            _appBarLayout.SetExpanded(true);
            _tabLayoutCatalogo.GetTabAt(0).Select();
            ControllerLimparCache();
            RecarregarCatalogo();
        }

        /// <summary>
        /// Results from the suggestions screen still arrive through this older callback. A selected
        /// quantity is applied the same way as a manual change.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            if (PoliticaSugestoesActivity.UsuarioSelecionouQuantidadeSugerivel(requestCode, resultCode, data))
            {
                AtualizarQuantidadeSugerivelSelecionadaPeloUsuario(
                    PoliticaSugestoesActivity.ObterProdutoId(this, data),
                    PoliticaSugestoesActivity.ObterQuantidadeSugerivelSelecionadaPeloUsuario(this, data)
                );
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Loads the new product by the returned RegistroID and announces it. It then clears the
        /// product cache; clearing the search text raises TextChanged, which reloads the listing.
        /// </summary>
        private void OnActivityResultAdicionarProduto(Intent intent, Android.App.Result result)
        {
            if (result != ActivityResultCodes.Ok) return;

            var produto = MobileBD.bd.GetItem<Produto>(intent.GetIntExtra("RegistroID", 0));

            Toast.MakeText(this, string.Format("Produto {0} foi cadastrado", produto), ToastLength.Long)?.Show();
            _controller.LimparCacheDosProdutos();
            _campoPesquisa.Text = string.Empty;
        }

        /// <summary>
        /// Rebuilds the edited item from its JSON and applies it, together with any pending static
        /// model, then redraws every row and notifies the controller. If anything throws, the
        /// catalog is reloaded in full.
        /// </summary>
        private void OnActivityResultAlterarItemPedido(Intent intent, Android.App.Result result)
        {
            if (result != ActivityResultCodes.Ok) return;
            try
            {
                ExibirBarraDeProgressoDosTotais();
                var itemPedidoSerialized = intent.GetStringExtra("ItemPedidoSerialized");
                var itemPedido = JsonConvert.DeserializeObject<ItemPedido>(itemPedidoSerialized);
                // An EmpresaID of 0 means no company is set, so the logged company's ID is filled
                // in.
                itemPedido.EmpresaID = itemPedido.EmpresaID == 0
                    ? Sessao.sessao.EmpresaLogada.ID
                    : itemPedido.EmpresaID;

                _controller.DefinirItemPedido(itemPedido, ModeloPedidoAtualizado);

                if (ModeloPedidoAtualizado != null)
                {
                    _controller.AtualizarModelo(ModeloPedidoAtualizado);
                    ModeloPedidoAtualizado = default;
                }

                AtualizarTodasAsViewsDoCatalogo();

                // ContinueWith runs after the notification task whether it succeeded or failed.
                // With on-demand suggestions the footer is then refreshed.
                TaskExceptions.ExecutarOuExplodir(
                    _controller.NotificarRetornoDaTelaDeEdicaoDeItemDePedidoAsync(itemPedido)
                        .ContinueWith(_ =>
                        {
                            if (_deveCarregarSugestoesDeDescontosSobDemanda)
                            {
                                AtualizarRodape();
                            }
                        })
                );
            }
            catch (Exception)
            {
                RecarregarCatalogo();
            }
        }

        /// <summary>
        /// A quantity chosen in suggestions goes through the same throttled path as a change made
        /// on screen, and then the whole list is redrawn.
        /// </summary>
        private void AtualizarQuantidadeSugerivelSelecionadaPeloUsuario(int produtoId, decimal quantidadeSugerivel)
        {
            Produto produto = _controller.BuscarProduto(produtoId);
            ItemCatalogo itemCatalogo = _controller.CriarOuObterItemCatalogo(produto);

            AlterouQuantidade(itemCatalogo.ItemPedido.ID, produto, quantidadeSugerivel);
            _listagemCatalogo.GetAdapter().NotifyDataSetChanged();
        }

        /// <summary>
        /// The subscription is removed first. The controller is disposed only when the activity is
        /// not being rebuilt for a configuration change, because the view model keeps it for the
        /// new instance.
        /// </summary>
        protected override void OnDestroy()
        {
            DesassinarEventoDePoliticasAtualizadas();
            EstaSendoDestruida = true;
            ControllerLimparCache();
            if (!IsChangingConfigurations) _controller?.Dispose();
            base.OnDestroy();
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            if (outState != null)
            {
                outState.PutInt("PosicaoDoUltimoItemVisivel", _posicaoDoUltimoItemVisivel);
                outState.PutBoolean("PesquisaAberta", _pesquisandoAgora);
                outState.PutString("PesquisaAtual", _campoPesquisa.Text);
                outState.PutString("UltimaPesquisa", _ultimaPesquisa);
                outState.PutBoolean(EstaComAFragmentDeCategoriaAberta, _estaComAFragmentDeCategoriaAberta);
            }
            base.OnSaveInstanceState(outState);
        }

        /// <summary>
        /// When the search field gains focus, the first tab is selected.
        /// </summary>
        private void FocoPesquisaAlterado(object sender, View.FocusChangeEventArgs e)
        {
            if (!e.HasFocus) return;
            _tabLayoutCatalogo.GetTabAt(0)?.Select();
        }

        /// <summary>
        /// While state from a restore is still pending, no search runs and only the clear button is
        /// updated. A blank search reloads the full listing, and other text goes to the
        /// controller's search.
        /// </summary>
        private void RealizarBusca()
        {
            if (_activityReconstruiuSeuEstado == false)
            {
                if (string.IsNullOrWhiteSpace(_campoPesquisa.Text.Trim()))
                {
                    RecarregarCatalogo();
                }            
                else
                {
                    _controller.TextoPesquisaAlterado(_campoPesquisa.Text.Trim(), AtualizarCatalogo, ExibirMensagemDoCatalogo, EsconderMensagemDoCatalogo);
                }                
            }
            AtualizarBotaoClear();
        }

        private void TextoPesquisaAlterado(object sender, TextChangedEventArgs e)
        {
            RealizarBusca();
        }

        /// <summary>
        /// Clearing the text also raises TextChanged, which reloads the listing.
        /// </summary>
        private void BotaoClearClicado(object sender, EventArgs e)
        {
            _campoPesquisa.Text = string.Empty;
            AtualizarBotaoClear();
        }

        private void AtualizarBotaoClear()
        {
            var pesquisa = _campoPesquisa.Text.Trim();
            _botaoClear.Visibility = string.IsNullOrWhiteSpace(pesquisa)
                ? ViewStates.Invisible
                : ViewStates.Visible;
        }

        public void FecharTecladoPesquisa()
        {
            TecladoUtils.SumirTeclado(this, _campoPesquisa);
        }

        /// <summary>
        /// Because of ConfigurationChanges, rotation comes here instead of recreating the activity.
        /// Caches are cleared and the next catalog message is forced into view.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            ControllerLimparCache();
            _mudouOrientacao = true;
            base.OnConfigurationChanged(newConfig);
        }

        /// <summary>
        /// Also tells the suggestions icon that the catalog has finished, as the counterpart of
        /// NotificarCatalogoIniciado in CarregarDados.
        /// </summary>
        private void ControllerLimparCache()
        {
            _controller?.LimparCache();
            PoliticaSugestoesIconeCatalogo.NotificarCatalogoFinalizado();
        }

        /// <summary>
        /// Cancels the previous wait source and creates a new one, records the change, and updates
        /// the item at once. Through ContextExtensions.Throttle it then schedules the batch that
        /// applies every pending change to the order model.
        /// </summary>
        public void AlterouQuantidade(int itemId, IProduto produto, decimal quantidade)
        {
            _tcsThrottle?.TrySetCanceled();
            _tcsThrottle = new TaskCompletionSource<object>();

            ExibirBarraDeProgressoDosTotais();
            var itemC = _controller.ObterItemCatalogo((Produto)produto);

            _produtosAlterados[itemId] = (itemC, quantidade);
            _controller.AtualizarDadosDoItem(itemC, quantidade);

            Extensions.ContextExtensions.Throttle(this, ref _ctsBotoes, () =>
                {
                    // A snapshot of the pending changes is handed to the batch, so clearing the
                    // shared dictionary does not empty the batch.
                    AlterouQuantidade(System.Linq.Enumerable.ToDictionary(_produtosAlterados));
                });
        }

        /// <summary>
        /// Applies the snapshot to the model and refreshes the view model. It then reapplies the
        /// policies through the on-demand model path or the full path, and updates the footer.
        /// </summary>
        private void AlterouQuantidade(Dictionary<int, (ItemCatalogo itemCatalogo, decimal quantidade)> produtosAlterados)
        {
            _produtosAlterados.Clear();
            _controller.AtualizarModelo(produtosAlterados);
            _controller.AtualizarDadosDaViewModel(_viewModel, _pedido);

            if (_deveCarregarSugestoesDeDescontosSobDemanda)
            {
                _controller.AplicarPoliticasNosItensDoCatalogoUsandoModelo();
            }
            else
            {
                _controller.AplicarPoliticasNosItensDoCatalogo();
            }

            AtualizarRodapeComPedidoAtualizado();
            EsconderBarraProgresso();
            // Completing the source releases any save or open action that is waiting on the batch.
            _tcsThrottle.TrySetResult(null);
        }
    }
}
