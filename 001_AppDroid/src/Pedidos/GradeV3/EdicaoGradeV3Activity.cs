/*
 * Runs the screen where the quantities of a grade's variations are edited for one aggregator order
 * item. OnCreate finds the views and attaches the button, keyboard and tab handlers. It then loads
 * in the background: it reads the intent extras and the order and item handed over through the
 * static properties of EdicaoItemPedidoApresentar, builds the view model, and fills two adapters
 * that take turns on a single RecyclerView as the tabs change. AtualizarDadosDaViewModel waits,
 * reloads the products and redraws whichever adapter is visible, while the keyboard widget follows
 * the view model. On leaving, the current order and item are written back to those static
 * properties.
 */
using AndroidX.AppCompat.Widget;
using AndroidX.Interpolator.View.Animation;
using AndroidX.RecyclerView.Widget;

namespace App.Droid.Pedidos.GradeV3
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.Animation;
    using Android.App;
    using Android.Content.PM;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.App;
    using AndroidX.ConstraintLayout.Widget;
    using Bumptech.Glide;
    using Core.CasasDecimais;
    using Core.Infraestrutura;
    using Core.Infraestrutura.Threading.Tasks;
    using Core.Infraestrutura.Utils;
    using Core.Pedidos.Modelo;
    using Core.Pedidos.Modelo.ItemPedido;
    using global::App.Droid.Extensions;
    using global::App.Droid.Presenters;
    using global::App.Droid.Utils;
    using Core.Pedidos.ViewModels;
    using Google.Android.Material.Snackbar;
    using Google.Android.Material.Tabs;
    using global::App.Droid.Pedidos.EdicaoItemPedidoPacote;
    using global::App.Droid.Produtos;
    using global::App.Droid.CasasDecimais;
    using AndroidX.CoordinatorLayout.Widget;
    using AndroidX.Core.Content;
    using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

    /// <summary>
    /// Because the activity handles keyboard, orientation and screen-size changes itself, rotating
    /// the device does not recreate it, so the loaded view model and adapters are kept.
    /// AdjustResize shrinks the window when the soft keyboard opens, which keeps the quantity
    /// widget above it.
    /// </summary>
    [Activity(Label = "EdicaoGrade", WindowSoftInputMode = SoftInput.AdjustResize, ConfigurationChanges = ConfigChanges.KeyboardHidden |
        ConfigChanges.Orientation |
        ConfigChanges.ScreenSize)]
    public class EdicaoGradeV3Activity : AppCompatActivity, IAoAtualizarVariacaoSelecionada, IAlterarAbaGradeV3, IEdicaoDeItemV3
    {
        private EdicaoGradeViewModel _edicaoGradeViewModel;
        private GradeV3Adapter _adapterAdicionarProdutos;
        private GradeV3AdapterJaAdicionados _adapterJaAdicionados;
        private IExibirMensagemGradeV3Presenter _exibirMensagemGradeV3Presenter;
        private List<ModeloProduto> _produtosParaSelecao;
        private List<ItemGradeV3> _variacoesParaSelecao;
        /// <summary>
        /// Set by PosicioneItemNaListagem; AoAbrirTeclado scrolls this card to the top when the
        /// soft keyboard opens.
        /// </summary>
        private int posicaoDoItemClicado;
        private TecladoPresenter _tecladoService;
        private ModeloPedido _modeloPedido;
        /// <summary>
        /// Static, so every instance of the activity shares it and it outlives any one of them; it
        /// is read from the handoff in CarregarDados and written back in OnStop.
        /// </summary>
        private static ModeloItemPedido _itemPedidoAgregador;
        /// <summary>
        /// Comes from the intent; it goes to the view model factory and picks the order's grade
        /// items in CriarAdapter.
        /// </summary>
        private string GrupoGrade;
        /// <summary>
        /// True after the user hides the soft keyboard with the arrow button; while it is set,
        /// AtualizarViewDoTeclado shows the widget but does not open the keyboard.
        /// </summary>
        private bool _usuarioEscolheuEsconderTeclado;
        /// <summary>
        /// A new source is taken on each refresh, so the token of an earlier refresh is separate
        /// from that of a later one.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new();
        private CancellationTokenSource _botaoConfirmarCancelationTokenSource = new();

        #region Componentes de tela

        private TextView _tituloGrade;
        private AndroidX.RecyclerView.Widget.RecyclerView _listaDeCards;
        private ConstraintLayout _layoutWidgetTeclado;
        private EditText _inputQuantidade;
        private ImageButton _botaoEsconderTeclado;
        private ImageButton _botaoAdicionarQuantidade;
        private ImageButton _botaoRemoverQuantidade;
        private Button _botaoConfirmar;
        private TextView _labelMultiplo;
        private TextView _labelQuantidadeSelecionada;
        private TabLayout _tabLayout;
        private ConstraintLayout _viewMensagemSelecionarQuantidade;
        private TextView _mensagemSelecionarQuantidade;
        private ImageView _ivLogoPeltaroAnimado;
        private View _vwBloqueioDaTela;
        private CoordinatorLayout _coordinatorLayout;
        private Toolbar _toolbar;

        #endregion

        #region Eventos do Ciclo de vida

        /// <summary>
        /// The order matters: the content view must be set before CarregarLayouts can find views,
        /// and handlers can only be attached once the views exist. CarregarDados starts without
        /// being awaited, so OnCreate returns while _edicaoGradeViewModel is still null.
        /// </summary>
        protected override void OnCreate(Android.OS.Bundle bundle)
        {
            // Window features have to be requested before SetContentView adds content.
            RequestWindowFeature(WindowFeatures.NoTitle); // remove o ActionBar
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.EdicaoGradeV3);

            ConfigurarToolbar();
            CarregarLayouts();
            AdicionarEventosDoTeclado();
            AdicionarEventoDaTrocaDeAbas();
            TaskExceptions.TentarExecutar(CarregarDados());
        }

        /// <summary>
        /// Extras that are missing come back as 0, false or null. The order and item arrive through
        /// static properties rather than the intent and are cleared once they have been used.
        /// </summary>
        private async Task CarregarDados()
        {
            // Usado para saber qual é o id do produto agregador
            var produtoAgregadorID = Intent.GetIntExtra("ProdutoID", default);
            // Usado para saber qual é o id do pedido que estava no carrinho
            var pedidoID = Intent.GetIntExtra("PedidoID", default);
            // Usado para saber qual é a grupo da grade que estava selecionada 
            GrupoGrade = Intent.GetStringExtra("GrupoGrade");
            // Usado para saber se a representada em questão controla estoque de grade
            var representadaControlaEstoque = Intent.GetBooleanExtra("RepresentadaControlaEstoque", default);

            // The static item is only replaced when a new one was handed over; otherwise the value
            // from an earlier instance stays in use.
            if (EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela != null)
            {
                _itemPedidoAgregador = EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela;
            }

            if (_modeloPedido == null)
            {
                _modeloPedido = EdicaoItemPedidoApresentar.ModeloPedidoCarregamento;
            }


            // The view model is built on a worker thread through AppTask.Run; the awaits that
            // follow depend on it existing.
            await AppTask.Run(() =>
            {
                _edicaoGradeViewModel = EdicaoGradeViewModelFactory.Make(
                    Sessao.sessao.EmpresaLogada.ID,
                    produtoAgregadorID,
                    this,
                    representadaControlaEstoque,
                    GrupoGrade);
            });

            await _edicaoGradeViewModel.CarregarDados(_itemPedidoAgregador, _modeloPedido);
            await CarregarDadosNaTela();

            // Clearing the handoff after use stops a later screen from reading this screen's order
            // or item.
            EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela = null;
            EdicaoItemPedidoApresentar.ModeloPedidoCarregamento = null;

            // The loader is shown when refreshes start and hidden here once the first load ends,
            // so the message about choosing a quantity becomes visible.
            ExibirBarraDeProgressoNaMensagemSelecionarQuantidade(false);

            // If the order already holds items of this grade, the screen opens on the
            // already-added tab instead of the add tab.
            if (_edicaoGradeViewModel.ObterItensAdicionados().Count > default(int))
            {
                AlterarParaAba(AbaGradeV3.AbaJaAdicionados);
            }
        }

        #endregion

        #region Eventos das Views

        /// <summary>
        /// Each call takes a new token, waits tempoDeEspera milliseconds and then refreshes the
        /// lists. If the token is cancelled during the wait, Task.Delay throws
        /// OperationCanceledException, which is caught below, so that call ends without refreshing
        /// anything.
        /// </summary>
        public async Task AtualizarDadosDaViewModel(int tempoDeEspera, TipoAtualizacao tipoAtualizacao)
        {
            try
            {
                ExibirBarraDeProgressoNaMensagemSelecionarQuantidade(true);
                AtualizarViewDoTeclado();

                _cancellationTokenSource = CancellationTokenSourceRenovar.Renovar(_cancellationTokenSource);
                var token = _cancellationTokenSource.Token;

                // A wait of 0 skips the delay, and the refresh starts at once.
                if (tempoDeEspera != default)
                {
                    await Task.Delay(tempoDeEspera, token);
                }

                // Also covers a token cancelled before this point when no delay ran, since that
                // case throws nothing.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                switch (tipoAtualizacao)
                {
                    case TipoAtualizacao.AtualizarQuantidade:
                        await AtualizarProdutosParaSelecao(token);
                        await AtualizarAdapterDaListagem(token);
                        break;

                    // Selecting a product only redraws the list; the other two cases reload the
                    // products for selection first.
                    case TipoAtualizacao.SelecionarProduto:
                        await AtualizarAdapterDaListagem(token);
                        break;

                    case TipoAtualizacao.SelecionarItemVariacao:
                        await AtualizarProdutosParaSelecao(token);
                        await AtualizarAdapterDaListagem(token);
                        break;
                    default:
                        // An unknown update type throws; the finally block still hides the loader
                        // before the exception leaves the method.
                        throw new ArgumentOutOfRangeException(nameof(tipoAtualizacao), tipoAtualizacao, null);
                }
            }
            catch (OperationCanceledException)
            {
                return;
            }
            finally
            {
                // Runs on success, on cancellation and on error, so the loader and the blocking
                // overlay never stay on screen.
                ExibirBarraDeProgressoNaMensagemSelecionarQuantidade(false);

                AtualizarQuantidadeNaAbaJaAdicionados();
            }
        }

        /// <summary>
        /// The tab at index 1 is the already-added tab. A formatted quantity of "12" gives "Já
        /// Adicionados (12)", while "0" shows the label with no count.
        /// </summary>
        private void AtualizarQuantidadeNaAbaJaAdicionados()
        {
            var quantidadeFormatada = _edicaoGradeViewModel.ObterModeloPedido().QuantidadeFormatadaDoItem(_itemPedidoAgregador);

            var textoQuantidadeNaAba = quantidadeFormatada == "0" ?
                "Já Adicionados" :
                $"Já Adicionados ({quantidadeFormatada})";

            _tabLayout.GetTabAt(1)?.SetText(textoQuantidadeNaAba);
        }

        private async Task AtualizarProdutosParaSelecao(CancellationToken token)
        {
            _produtosParaSelecao = await _edicaoGradeViewModel.ObterProdutosGradeParaSelecao(token);
        }

        /// <summary>
        /// Only the adapter on screen is refreshed: the add tab gets variations, products, added
        /// items and the order, and any other tab falls through to the already-added adapter.
        /// Updates are posted with RunOnUiThread because this runs after awaits.
        /// </summary>
        private async Task AtualizarAdapterDaListagem(CancellationToken token)
        {
            try
            {
                if (_tabLayout.SelectedTabPosition == (int) AbaGradeV3.AbaAdicionarProdutos)
                {
                    RunOnUiThread(() =>
                        _adapterAdicionarProdutos.AtualizarItens(
                        _variacoesParaSelecao,
                        _produtosParaSelecao,
                        _edicaoGradeViewModel.ObterItensAdicionados(),
                        _edicaoGradeViewModel.ObterModeloPedido()));

                    return; // Se aba ja estiver selecionada, não atualiza mais a tela aqui
                }
            }
            catch (OperationCanceledException)
            {
            }

            RunOnUiThread(() =>
                _adapterJaAdicionados.AtualizarItens(_edicaoGradeViewModel.ObterItensAdicionados()));
        }

        /// <summary>
        /// The loader and the overlay that blocks touches are shown together while the message is
        /// hidden, and the reverse. Invisible keeps the layout space, so nothing shifts.
        /// </summary>
        private void ExibirBarraDeProgressoNaMensagemSelecionarQuantidade(bool exibir)
        {
            var exibirBarraDeProgresso = exibir ? ViewStates.Visible : ViewStates.Invisible;
            var exibirMensagem = exibir ? ViewStates.Invisible : ViewStates.Visible;

            RunOnUiThread(() =>
            {
                _ivLogoPeltaroAnimado.Visibility = exibirBarraDeProgresso;
                _vwBloqueioDaTela.Visibility = exibirBarraDeProgresso;
                _mensagemSelecionarQuantidade.Visibility = exibirMensagem;
            });
        }

        #endregion

        #region Eventos do Publisher/Subscriber

        /// <summary>
        /// OnStart calls this and OnStop removes the handlers, so each handler is attached only
        /// once. The TecladoPresenter is created on the window's decor view the first time and
        /// reused on later starts.
        /// </summary>
        private void AssinarEventosDoTeclado()
        {
            if (_tecladoService != null)
            {
                _tecladoService.AoAbrir += AoAbrirTeclado;
                _tecladoService.AoFechar += AoFecharTeclado;
                return;
            }

            var keyboardView = Window.DecorView;
            _tecladoService = new TecladoPresenter(keyboardView);

            _tecladoService.AoAbrir += AoAbrirTeclado;
            _tecladoService.AoFechar += AoFecharTeclado;
        }

        private void DesassinarEventosDoTeclado()
        {
            if (_tecladoService == null)
            {
                return;
            }

            _tecladoService.AoAbrir -= AoAbrirTeclado;
            _tecladoService.AoFechar -= AoFecharTeclado;
        }

        /// <summary>
        /// Scrolls the last clicked card to offset 0 so it stays visible above the keyboard, then
        /// turns the arrow.
        /// </summary>
        private void AoAbrirTeclado(object sender, EventArgs args)
        {
            if (_listaDeCards != null)
            {
                ((_listaDeCards.GetLayoutManager() as LinearLayoutManager))?.ScrollToPositionWithOffset(
                   posicaoDoItemClicado,
                    default);
            }

            RotacionarBotaoBaixo();
        }

        private void AoFecharTeclado(object sender, EventArgs args)
        {
            RotacionarParaCima();
        }

        #endregion

        #region  Eventos da interface IEdicaoDeItemV3

        public void PosicioneItemNaListagem(int posicao)
        {
            posicaoDoItemClicado = posicao;
        }

        #endregion

        #region Métodos de View

        /// <summary>
        /// When the view model asks for the widget, it replaces the message, takes focus and is
        /// filled from the view model; the soft keyboard opens only if the user has not hidden it.
        /// In every other case the widget and keyboard are hidden.
        /// </summary>
        private void AtualizarViewDoTeclado()
        {
            if (_edicaoGradeViewModel.DeveExibirWidgetDoTeclado())
            {
                _layoutWidgetTeclado.Visibility = ViewStates.Visible;
                _viewMensagemSelecionarQuantidade.Visibility = ViewStates.Gone;
                _inputQuantidade.RequestFocus();

                if (!_usuarioEscolheuEsconderTeclado)
                {
                    ExibirTeclado();
                }

                PreencherDadosDaViewDoTeclado();
                return;
            }

            EsconderWidgetDoTeclado();
        }

        private void EsconderWidgetDoTeclado()
        {
            _layoutWidgetTeclado.Visibility = ViewStates.Gone;
            _viewMensagemSelecionarQuantidade.Visibility = ViewStates.Visible;
            EsconderTeclado();
        }

        private void ExibirTeclado()
        {
            var imm = GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            // Forced asks for the keyboard even when the input was not focused by a touch.
            imm?.ShowSoftInput(_inputQuantidade, Android.Views.InputMethods.ShowFlags.Forced);
        }

        private void EsconderTeclado()
        {
            var inputMethodManager = GetSystemService(Android.Content.Context.InputMethodService) as Android.Views.InputMethods.InputMethodManager;
            inputMethodManager?.HideSoftInputFromWindow(_inputQuantidade.ApplicationWindowToken, default);
        }

        /// <summary>
        /// RotationBy is relative, so the arrow's direction depends on these -180 and +180 turns
        /// coming in pairs; RedefinirExibicaoDoTeclado also calls this one.
        /// </summary>
        private void RotacionarBotaoBaixo()
        {
            _botaoEsconderTeclado?
                .Animate()?
                .RotationBy(-180)?
                .SetDuration(250)?
                .SetInterpolator(new FastOutLinearInInterpolator())?
                .Start();
        }

        private void RotacionarParaCima()
        {
            _botaoEsconderTeclado?
                .Animate()?
                .RotationBy(180)?
                .SetDuration(250)?
                .SetInterpolator(new FastOutLinearInInterpolator())?
                .Start();
        }

        /// <summary>
        /// The input and both labels are read from the view model's formatted values.
        /// </summary>
        private void PreencherDadosDaViewDoTeclado()
        {
            _labelQuantidadeSelecionada.Text = _edicaoGradeViewModel.QuantidadeSelecionadosFormatado;
            _labelMultiplo.Text = _edicaoGradeViewModel.MultiplosFormatado;
            _inputQuantidade.Text = _edicaoGradeViewModel.QuantidadeFormatada;

            // Puts the cursor after the last character; with no text the position is 0.
            _inputQuantidade.SetSelection(_inputQuantidade?.Text?.Length ?? default);
        }

        #endregion

        #region Automatização da View

        /// <summary>
        /// The title and keyboard labels are filled before the adapters are built; the awaits here
        /// need the view model to have loaded.
        /// </summary>
        private async Task CarregarDadosNaTela()
        {
            _tituloGrade.Text = _edicaoGradeViewModel.ProdutoAgregador.Nome;
            PreencherDadosDaViewDoTeclado();

            await CriarAdapter();
        }

        /// <summary>
        /// Loads the variations for the item's grade snapshot and the products for selection, then
        /// builds both adapters over the same order grade items and message presenter. The list
        /// starts on the add adapter. The item and the order must be set by now, since both are
        /// dereferenced here.
        /// </summary>
        private async Task CriarAdapter()
        {
            _variacoesParaSelecao = await _edicaoGradeViewModel.ObterVariacoesParaSelecao(CancellationToken.None, _itemPedidoAgregador.ProdutoGradeSnapshotID);
            await AtualizarProdutosParaSelecao(CancellationToken.None);

            _edicaoGradeViewModel.ObterItensAdicionados();

            // Snackbars from both adapters anchor to the coordinator layout.
            _exibirMensagemGradeV3Presenter = new ExibirMensagemGradeV3Presenter(_coordinatorLayout);

            var itensDoModeloPedido = _modeloPedido.ItensDeGrade(GrupoGrade);

            _adapterAdicionarProdutos = new GradeV3Adapter(
                _variacoesParaSelecao,
                 _produtosParaSelecao,
                _edicaoGradeViewModel,
                 _exibirMensagemGradeV3Presenter,
                _modeloPedido,
                _itemPedidoAgregador,
                itensDoModeloPedido,
                this);

            _adapterJaAdicionados = new GradeV3AdapterJaAdicionados(
                itensDoModeloPedido,
                _edicaoGradeViewModel,
                this,
                _exibirMensagemGradeV3Presenter,
                this);

            var layoutManager = new LinearLayoutManager(this) { Orientation = LinearLayoutManager.Vertical };
            _listaDeCards.SetLayoutManager(layoutManager);

            _listaDeCards.SetAdapter(_adapterAdicionarProdutos);
        }

        /// <summary>
        /// Selecting the tab raises TabSelected, and the handler from AdicionarEventoDaTrocaDeAbas
        /// swaps the adapter.
        /// </summary>
        public void AlterarParaAba(AbaGradeV3 novaAba)
        {
            _tabLayout.SelectTab(_tabLayout.GetTabAt((int) novaAba));
        }

        /// <summary>
        /// Starts the async version without awaiting it; TaskExceptions.TentarExecutar receives the
        /// task.
        /// </summary>
        public void AbrirCarrosselDeImagens(int produtoId)
        {
            TaskExceptions.TentarExecutar(AbrirCarrosselDeImagensAsync(produtoId));
        }

        /// <summary>
        /// The indeterminate progress dialog is dismissed and disposed in finally, even if
        /// DetalheImagens.Apresentar throws.
        /// </summary>
        private async Task AbrirCarrosselDeImagensAsync(int produtoId)
        {
            var dialog = new CustomDialog(this, TipoDialog.Progresso, null, Resources.GetString(Resource.String.imagensDialogMessage));
            dialog.BarraDeProgressoIndeterminada = true;

            dialog.Show();
            try
            {
                DetalheImagens.Apresentar(this, produtoId);
            }
            finally
            {
                dialog.Dismiss();
                dialog.Dispose();
            }
        }

        #endregion

        #region Construtores
        /// <summary>
        /// Needs SetContentView to have run first. Glide plays the loader GIF in the image that
        /// ExibirBarraDeProgressoNaMensagemSelecionarQuantidade shows and hides.
        /// </summary>
        private void CarregarLayouts()
        {
            _tituloGrade = FindViewById<TextView>(Resource.Id.tituloGrade);
            _listaDeCards = FindViewById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.informacoesDaGradeAdapter);
            _layoutWidgetTeclado = FindViewById<ConstraintLayout>(Resource.Id.teclado);
            _inputQuantidade = FindViewById<EditText>(Resource.Id.quantidadeGrade);
            _botaoEsconderTeclado = FindViewById<ImageButton>(Resource.Id.botaoEsconderTeclado);
            _botaoAdicionarQuantidade = FindViewById<ImageButton>(Resource.Id.botaoAdicionarQuantidade);
            _botaoRemoverQuantidade = FindViewById<ImageButton>(Resource.Id.botaoRemoverQuantidade);
            _botaoConfirmar = FindViewById<Button>(Resource.Id.botaoConfirmarGrade);
            _labelMultiplo = FindViewById<TextView>(Resource.Id.informacoesDoProdutoSelecionado);
            _labelQuantidadeSelecionada = FindViewById<TextView>(Resource.Id.labelQuantidadeSelecionada);
            _tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayoutnGrade);
            _viewMensagemSelecionarQuantidade = FindViewById<ConstraintLayout>(Resource.Id.mensagemSelecionarQuantidade);
            _mensagemSelecionarQuantidade = FindViewById<TextView>(Resource.Id.textoselecionarQuantidade);
            _ivLogoPeltaroAnimado = FindViewById<ImageView>(Resource.Id.ivLogoPeltaroAnimado);
            _vwBloqueioDaTela = FindViewById<View>(Resource.Id.vwBloqueioDaTela);

            Glide.With(this).AsGif().Load(Resource.Drawable.loaderboxfright).Into(_ivLogoPeltaroAnimado);

            _coordinatorLayout = FindViewById<CoordinatorLayout>(Resource.Id.snackBarCoordinator);

            _toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            var campoDecimal = new CampoDecimal(CamposEnum.DescontoDoVendedor, _inputQuantidade, this);

            // The quantity input gets a decimal mask through CampoDecimal, so typed text follows
            // its decimal formatting.
            _inputQuantidade.AplicarMascaraDecimal(campoDecimal);
        }

        /// <summary>
        /// Returns early when the layout has no toolbar; otherwise it becomes the action bar with a
        /// back arrow.
        /// </summary>
        private void ConfigurarToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);

            if (toolbar == null)
                return;

            SetSupportActionBar(toolbar);

            SupportActionBar?.SetHomeAsUpIndicator(Resource.Drawable.voltar_para_cima);
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);

            Title = "Opções";
        }

        /// <summary>
        /// Before going back, the current order and item are stored in the handoff so the previous
        /// screen can read them. The base method still runs for every item.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Android.Resource.Id.Home)
            {
                EdicaoItemPedidoApresentar.ModeloPedidoCarregamento = _edicaoGradeViewModel.ObterModeloPedido();

                EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela = _edicaoGradeViewModel.ObterItemPedido();

                OnBackPressed();
            }
            return base.OnOptionsItemSelected(item);
        }
        #endregion

        #region Eventos do Ciclo de Vida

        protected override void OnStart()
        {
            base.OnStart();
            AssinarEventosDoTeclado();
        }

        /// <summary>
        /// Hides the soft keyboard so it does not stay open over the next screen.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();
            EsconderTeclado();
        }

        /// <summary>
        /// Stores the static item in the handoff on every stop, so the next screen gets it even
        /// when the user leaves without the toolbar arrow.
        /// </summary>
        protected override void OnStop()
        {
            base.OnStop();
            DesassinarEventosDoTeclado();

            EdicaoItemPedidoApresentar.ModeloItemPedidoParaNovaTela = _itemPedidoAgregador;
        }

        /// <summary>
        /// Called once from OnCreate; the handlers stay attached for the activity's lifetime.
        /// </summary>
        private void AdicionarEventosDoTeclado()
        {
            _botaoAdicionarQuantidade.Click += AoClicarEmAdicionarQuantidade;
            _botaoRemoverQuantidade.Click += AoClicarEmRemoverQuantidade;
            _botaoConfirmar.Click += AoConfirmarQuantidades;
            _inputQuantidade.Click += AoMudarFocoInputDeQuantidade;
            _botaoEsconderTeclado.Click += AoEsconderTeclado;
        }

        /// <summary>
        /// Each tab change first clears the product selection in the view model and then swaps the
        /// adapter. Positions other than the already-added tab fall to the add adapter; the
        /// already-added adapter is refreshed with the current items when shown.
        /// </summary>
        private void AdicionarEventoDaTrocaDeAbas()
        {
            _tabLayout.TabSelected += async (sender, args) =>
            {
                await _edicaoGradeViewModel.LimparSelecaoDosProdutos();

                switch ((AbaGradeV3)args?.Tab?.Position)
                {
                    case AbaGradeV3.AbaAdicionarProdutos:
                    default:
                        _listaDeCards.SetAdapter(_adapterAdicionarProdutos);
                        break;

                    case AbaGradeV3.AbaJaAdicionados:

                        _listaDeCards.SetAdapter(_adapterJaAdicionados);

                        var itemAdicionado = _edicaoGradeViewModel.ObterItensAdicionados();

                        _adapterJaAdicionados.AtualizarItens(itemAdicionado);
                        break;
                }
            };
        }

        #endregion

        #region Eventos dos botões dos componentes

        /// <summary>
        /// Tapping the input after hiding the keyboard clears the flag and opens the keyboard
        /// again.
        /// </summary>
        private void AoMudarFocoInputDeQuantidade(object sender, EventArgs e)
        {
            if (_usuarioEscolheuEsconderTeclado)
            {
                _usuarioEscolheuEsconderTeclado = default;
                ExibirTeclado();
            }
        }

        /// <summary>
        /// Each press flips the flag: the first press hides the keyboard and the next one shows it.
        /// </summary>
        private void AoEsconderTeclado(object sender, EventArgs e)
        {
            _usuarioEscolheuEsconderTeclado = !_usuarioEscolheuEsconderTeclado;

            if (_usuarioEscolheuEsconderTeclado)
            {
                EsconderTeclado();
                return;
            }

            ExibirTeclado();
        }

        /// <summary>
        /// The view model changes the quantity, and the labels and input are refilled right away,
        /// without the loader or a list refresh.
        /// </summary>
        private void AoClicarEmAdicionarQuantidade(object sender, EventArgs e)
        {
            _edicaoGradeViewModel.AdicionarQuantidade();
            PreencherDadosDaViewDoTeclado();
        }

        private void AoClicarEmRemoverQuantidade(object sender, EventArgs e)
        {
            _edicaoGradeViewModel.RemoverQuantidade();
            PreencherDadosDaViewDoTeclado();
        }

        /// <summary>
        /// Shows the loader, hides the widget and lets the view model check the typed text and
        /// report problems through the presenter. When it returns false the method stops early, but
        /// finally still hides the loader and decides again whether the widget should show.
        /// </summary>
        private async void AoConfirmarQuantidades(object sender, EventArgs args)
        {
            _botaoConfirmarCancelationTokenSource = CancellationTokenSourceRenovar.Renovar(_botaoConfirmarCancelationTokenSource);
            var token = _cancellationTokenSource.Token;

            try
            {
                ExibirBarraDeProgressoNaMensagemSelecionarQuantidade(true);
                EsconderWidgetDoTeclado();

                var adicionou = await _edicaoGradeViewModel.ValidarQuantidade(token, _inputQuantidade.Text, _exibirMensagemGradeV3Presenter);

                if (!adicionou)
                {
                    return;
                }

                // Runs only after a quantity was accepted.
                RedefinirExibicaoDoTeclado();
            }
            catch (OperationCanceledException)
            {
                return;
            }
            finally
            {
                ExibirBarraDeProgressoNaMensagemSelecionarQuantidade(false);
                AtualizarViewDoTeclado();
            }
        }

        /// <summary>
        /// If the keyboard had been hidden, the arrow is turned once more; clearing the flag lets
        /// the keyboard open automatically the next time the widget shows.
        /// </summary>
        private void RedefinirExibicaoDoTeclado()
        {
            if (_usuarioEscolheuEsconderTeclado)
            {
                RotacionarBotaoBaixo();
            }

            _usuarioEscolheuEsconderTeclado = default;
        }

        #endregion
    }
}
