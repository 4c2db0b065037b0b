/*
 * Shows a paged, searchable list of the products of one Representada, with a button to add a
 * product and a link to the editing screen. OnCreate runs its setup in a fixed order. The
 * representada is loaded first, because the controller and adapter are built from it, and those
 * two must exist before the button, the list and the saved state are wired. Searching, coming back
 * from the editing screen and scrolling near the end all fetch pages through the same controller
 * and hand them to the same adapter. ListagemProdutoEndlessScroll drives the loading of the later
 * pages.
 */
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Menu;
using App.Droid.Produtos.Adapter;
using App.Droid.Utils;
using Core.Empresas;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Produtos;
using Core.Representadas;
using Google.Android.Material.FloatingActionButton;

namespace App.Droid.Produtos
{
    [Activity(Label = "Listagem de Produtos", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class ListagemDeProduto : DrawerActivity
    {
        AndroidX.Activity.Result.ActivityResultLauncher _activityResultLauncherEdicaoProduto;
        private RecyclerView _recyclerViewProdutos;
        private ListagemDeProdutoAdapter _listagemDeProdutoAdapter;
        private ListagemProdutosController _listagemProdutosController;
        private Representada _representada;
        private Handler _handler;
        private FloatingActionButtonController _floatingActionButtonController;
        private SearchView _searchView;
        private bool _deveExibirFluxoDeNavegacao = true;

        /// <summary>
        /// Returns without doing anything when the context is already this activity, so a second
        /// copy is not stacked on top. The default representada ID is read through AppTask.Run. A
        /// zero ID adds no extra, and ConfigurarRepresentada then falls back to 0. FluxoDeNavegacao
        /// is always false here, so a screen opened this way hides its own toolbar and button and
        /// lives inside the drawer's content frame.
        /// </summary>
        public static async Task ApresentarAsync(Context context)
        {
            if (typeof(ListagemDeProduto).IsEquivalentTo(context.GetType()))
                return;

            var contaGateway = ContaGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            var representadaId = await AppTask.Run(() => contaGateway.ObterRepresentadaPadraoID());

            var intent = new Intent(context, typeof(ListagemDeProduto));
            intent.AddFlags(ActivityFlags.NoAnimation);
            if (representadaId != 0)
                intent.PutExtra("RepresentadaID", representadaId);
            intent.PutExtra("FluxoDeNavegacao", false);
            context.StartActivity(intent);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The result callback is registered here, before the activity starts, and the later
            // steps depend on the ones before them.
            RegistrarCallbacksActivityResultLauncher();
            ConfigurarConteudo();
            ConfigurarRepresentada();
            ConfigurarControllerEAdapter();
            ConfigurarFloatingActionButton();
            ConfigurarToolBar();
            ConfigurarRecyclerView();
            ConfigurarTitulo();
            RestaurarPesquisaEPosicaoDoScroll(savedInstanceState);
        }

        private void RegistrarCallbacksActivityResultLauncher()
        {
            _activityResultLauncherEdicaoProduto = this.RegistrarCallbackActivityResultLauncher(OnActivityResultEdicaoProduto);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.ListagemDeProdutos, menu);
            ConfigurarSearchMenu(menu.FindItem(Resource.Id.miPesquisar));
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Home closes the screen only in the navigation flow. Otherwise the event goes on to
            // the base class alone.
            if (item.ItemId == Android.Resource.Id.Home && _deveExibirFluxoDeNavegacao)
                Finish();
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// The copy action is hidden unless the logged-in company is an industry. The menu returned
        /// by the base class is passed through unchanged either way.
        /// </summary>
        public override bool OnPrepareOptionsMenu(IMenu menu)
        {
            var menuPrepared = base.OnPrepareOptionsMenu(menu);

            if (Sessao.sessao.EmpresaLogada.IsIndustria)
                return menuPrepared;

            var itemMiCopiar = menu.FindItem(Resource.Id.miCopiarProduto);
            itemMiCopiar.SetVisible(false);

            return menuPrepared;
        }

        /// <summary>
        /// The scroll state and the current search are stored under the same keys that
        /// RestaurarPesquisaEPosicaoDoScroll reads, so a recreated activity comes back to the same
        /// place.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle outState)
        {
            if (outState != null)
            {
                outState.PutParcelable("PosicaoDoRecyclerViewNaTela", _recyclerViewProdutos.GetLayoutManager().OnSaveInstanceState());
                outState.PutString("Pesquisa", _listagemProdutosController.Pesquisa);
            }

            base.OnSaveInstanceState(outState);
        }

        private void ConfigurarConteudo()
        {
            // A missing extra defaults to true, which gives the full standalone layout with its
            // own toolbar.
            _deveExibirFluxoDeNavegacao = Intent.GetBooleanExtra("FluxoDeNavegacao", true);
            if (_deveExibirFluxoDeNavegacao)
            {
                SetContentView(Resource.Layout.activity_lista_produtos);
            }
            else
            {
                // In the embedded flow the layout is inflated without a parent and added to the
                // activity's contentFrame. The inner toolbar is hidden so that only the drawer
                // host's bar shows.
                var inflater = (LayoutInflater)GetSystemService(LayoutInflaterService);
                var contentView = inflater.Inflate(Resource.Layout.activity_lista_produtos, null);
                contentView.FindViewById<Toolbar>(Resource.Id.toolbar).Visibility = ViewStates.Gone;
                // The button is looked up on the inflated content, because that content is not
                // attached to the activity yet.
                contentView.FindViewById<FloatingActionButton>(Resource.Id.fabAddProduto).Visibility = ViewStates.Gone;
                FindViewById<Android.Widget.FrameLayout>(Resource.Id.contentFrame).AddView(contentView);
            }
        }

        private void ConfigurarToolBar()
        {
            if (_deveExibirFluxoDeNavegacao)
            {
                var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

                SetSupportActionBar(toolbar);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }
        }

        /// <summary>
        /// An id of 0 means "take it from the Intent". OnCreate calls this without an argument, so
        /// the Intent extra decides which representada is loaded.
        /// </summary>
        private void ConfigurarRepresentada(int id = 0)
        {
            var representadaID = id == 0 ? Intent.GetIntExtra("RepresentadaID", 0) : id;

            _representada = (Representada)RepresentadaGatewaySQLiteFactory.Make().ObterPorID(representadaID);
        }

        private void ConfigurarTitulo()
        {
            // The standalone screen is titled with the representada's name, and the embedded one
            // with a fixed label.
            if (_deveExibirFluxoDeNavegacao)
                Title = _representada.NomeFantasia;
            else
                Title = "Produtos";
        }

        private void ConfigurarControllerEAdapter()
        {
            var deviceContext = new AndroidDeviceContext(this);
            _listagemProdutosController = new ListagemProdutosController(deviceContext, _representada);
            _listagemDeProdutoAdapter = new ListagemDeProdutoAdapter(this, _representada);

            AtualizarListagemECarregarAdapter();
        }

        /// <summary>
        /// A null or blank search first clears the search stored in the controller, then fetches
        /// with an empty string, because null is never passed on. Callers that start a fresh list
        /// reset the adapter before calling this.
        /// </summary>
        private void AtualizarListagemECarregarAdapter(string pesquisa = null)
        {
            if (string.IsNullOrWhiteSpace(pesquisa))
            {
                _listagemProdutosController.LimparPesquisaDeProduto();
            }

            var produtos = _listagemProdutosController.BuscarRegistrosPaginado(pesquisa ?? string.Empty);
            _listagemDeProdutoAdapter.AtualizarListagemDeProduto(produtos.ToList());
        }

        private void ConfigurarRecyclerView()
        {
            var layoutManager = new LinearLayoutManager(this);
            _recyclerViewProdutos = FindViewById<RecyclerView>(Resource.Id.recyclerViewProdutos);
            _recyclerViewProdutos.SetLayoutManager(layoutManager);
            _recyclerViewProdutos.SetAdapter(_listagemDeProdutoAdapter);

            var divider = new DividerItemDecoration(_recyclerViewProdutos.Context, layoutManager.Orientation);
            _recyclerViewProdutos.AddItemDecoration(divider);

            // The scroll listener shares the same controller and adapter, so pages loaded on
            // scroll join the list that searches fill.
            var onScrollListener = new ListagemProdutoEndlessScroll(layoutManager, _listagemDeProdutoAdapter, _listagemProdutosController);
            _recyclerViewProdutos.AddOnScrollListener(onScrollListener);
        }

        /// <summary>
        /// Debounces typing. Each call removes any pending run and posts a new one 5 ms later. For
        /// example, typing "a" and then "ab" within 5 ms cancels the "a" search, and only "ab"
        /// runs. The Handler is created on the first call, on the UI thread that delivers text
        /// changes.
        /// </summary>
        private void ExecutarPesquisa(string textoPesquisa)
        {
            if (_handler == null)
                _handler = new Handler();

            _handler.RemoveCallbacksAndMessages(null);

            _handler.PostDelayed(() =>
            {
                _listagemDeProdutoAdapter.ResetarListaProdutosPrecosEImagens();
                AtualizarListagemECarregarAdapter(textoPesquisa);
            }, 5);
        }

        private void ConfigurarSearchMenu(IMenuItem searchMenuItem)
        {
            if (searchMenuItem != null)
            {
                _searchView = (SearchView)searchMenuItem.ActionView;
                _searchView.QueryHint = "Pesquisar";

                // Every text change, including clearing the box, goes through the debounced
                // search.
                _searchView.QueryTextChange += (sender, e) =>
                {
                    ExecutarPesquisa(e.NewText);
                };

                // Closing the search only clears the search stored in the controller; the list is
                // left as it is.
                _searchView.Close += (sender, args) =>
                {
                    _listagemProdutosController.LimparPesquisaDeProduto();
                };

                // The menu is built after OnCreate, so a search restored from saved state is
                // already in the controller. The box is then reopened with that text, and the
                // query is not submitted.
                if (!string.IsNullOrWhiteSpace(_listagemProdutosController.Pesquisa))
                {
                    searchMenuItem.ExpandActionView();
                    _searchView.SetQuery(_listagemProdutosController.Pesquisa, false);
                }
            }
        }

        /// <summary>
        /// The button shows only when the controller allows adding, and tapping it opens the add
        /// screen.
        /// </summary>
        private void ConfigurarFloatingActionButton()
        {
            _floatingActionButtonController = new FloatingActionButtonController(this);
            _floatingActionButtonController.Configurar(
                _listagemProdutosController.PermiteAdicionar() ? ViewStates.Visible : ViewStates.Gone,
                AbrirTelaAdicionarProduto
            );
        }

        private void AbrirTelaAdicionarProduto()
        {
            var telaProduto = new Intent(this, typeof(EdicaoProduto));
            // RegistroID 0 and the current representada's ID are sent. The screen is started
            // through the launcher registered in OnCreate, so its result comes back to
            // OnActivityResultEdicaoProduto.
            telaProduto.PutExtra("RegistroID", 0);
            telaProduto.PutExtra("RepresentadaID", _representada.ID);
            _activityResultLauncherEdicaoProduto.Launch(telaProduto);
        }

        /// <summary>
        /// Reloads the list from the start for any result code, since the data is read again
        /// whatever happened on the editing screen. An empty search also clears the stored search.
        /// </summary>
        private void OnActivityResultEdicaoProduto(Intent intent, Result result)
        {
            _listagemDeProdutoAdapter.ResetarListaProdutosPrecosEImagens();
            AtualizarListagemECarregarAdapter(string.Empty);
        }

        /// <summary>
        /// Runs last in OnCreate, after the first page has loaded. The search goes back into the
        /// controller so the options menu can show it again. The layout manager then gets back its
        /// saved scroll position.
        /// </summary>
        private void RestaurarPesquisaEPosicaoDoScroll(Bundle savedInstanceState)
        {
            if (savedInstanceState != null)
            {
                var pesquisa = savedInstanceState.GetString("Pesquisa", string.Empty);
                if (!string.IsNullOrWhiteSpace(pesquisa))
                {
                    _listagemProdutosController.RestaurarEstadoDaPesquisa(pesquisa);
                }

                if (savedInstanceState.GetParcelable("PosicaoDoRecyclerViewNaTela") is IParcelable savedRecyclerLayoutState)
                {
                    _recyclerViewProdutos.GetLayoutManager().OnRestoreInstanceState(savedRecyclerLayoutState);
                }
            }
        }
    }

    /// <summary>
    /// Loads the next page from the controller whenever the base scroll listener asks for more
    /// items.
    /// </summary>
    public class ListagemProdutoEndlessScroll : Utils.EndlessRecyclerViewScrollListener
    {
        private readonly ListagemDeProdutoAdapter _listagemDeProdutoAdapter;
        private readonly ListagemProdutosController _listagemProdutosController;

        public ListagemProdutoEndlessScroll(RecyclerView.LayoutManager layoutManager, ListagemDeProdutoAdapter adapter, ListagemProdutosController listagemProdutosController) : base(layoutManager)
        {
            _listagemDeProdutoAdapter = adapter;
            _listagemProdutosController = listagemProdutosController;
        }

        public override void OnLoadMore(int page, int totalItemsCount, RecyclerView view)
        {
            // The page number comes from the base listener. An empty search text is passed, and
            // the adapter receives the fetched page as a list.
            _listagemDeProdutoAdapter.AtualizarListagemDeProduto(_listagemProdutosController.BuscarRegistrosPaginado(string.Empty, paginaAtual: page).ToList());
        }
    }
}
