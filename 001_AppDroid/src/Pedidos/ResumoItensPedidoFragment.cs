/*
 * Shows the order's items inside a bottom sheet with a header that holds the order total and the
 * profitability indicator. Popular must be called first: it stores the coordinator, the
 * bottom-sheet frame, the model and the display flags. OnCreateView uses that frame to size and
 * configure the sheet. Each AtualizarDadosDoPedido call swaps in a new model, creates the items
 * adapter on the first call, reconfigures the sheet when the fragment is attached, and refreshes
 * the list. Click events from the adapter are re-raised through this fragment's
 * DescontosEmLoteClicado and SaldoFlexClicado. The fragment also acts as the scroll listener's
 * target for showing and hiding the header shadow.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using App.Droid.Extensions;
using App.Droid.Pedidos.EdicaoPedidoViews;
using App.Droid.Presenters;
using App.Droid.Utils;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais.DescontosEmLote;
using Google.Android.Material.BottomSheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;

namespace App.Droid.Pedidos
{
    public class ResumoItensPedidoFragment : Fragment, IResumoItensPedidoScrollListener
    {
        private Context _context;
        private Action<Core.Pedidos.ItemPedido> _itemSelecionado;
        public BottomSheetBehavior BottomSheetBehavior;
        private ResumoItensPedidoBottomSheetCallback _resumoItensPedidoBottomSheetCallBack;
        private ResumoItensPedidoRecyclerViewAdapter _resumoItensPedidoRecyclerViewAdapter;
        private View _contentView;
        private View _painelCabecalho;
        private FrameLayout _bottomSheet;
        private CoordinatorLayout _coordinatorLayout;
        public event EventHandler DescontosEmLoteClicado;
        public event EventHandler SaldoFlexClicado;
        private RecyclerView _recyclerViewItensDoPedido;
        public DescontosView DescontosView { get; set; }
        private bool _exibirEstoque = true;
        private bool _possuiAcessoAoSaldoFlex = false;
        private ModeloPedido _modeloPedido;
        private LayoutInflater _layoutInflater;

        public ResumoItensPedidoFragment()
        {
        }

        /// <summary>
        /// Only stores state and makes the coordinator visible. Nothing is inflated or configured
        /// until OnCreateView or an update call runs.
        /// </summary>
        public void Popular(Context context, Action<Core.Pedidos.ItemPedido> itemSelecionado, CoordinatorLayout coordinator, ModeloPedido modeloPedido, LayoutInflater layoutInflater, bool exibirEstoque = true, bool possuiAcessoAoSaldoFlex = false)
        {
            _context = context;
            _coordinatorLayout = coordinator;
            _coordinatorLayout.Visibility = ViewStates.Visible;
            _bottomSheet = coordinator.FindViewById<FrameLayout>(Resource.Id.design_bottom_sheet);
            _itemSelecionado = itemSelecionado;
            _exibirEstoque = exibirEstoque;
            _possuiAcessoAoSaldoFlex = possuiAcessoAoSaldoFlex;
            _modeloPedido = modeloPedido;
            _layoutInflater = layoutInflater;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _contentView = inflater.Inflate(Resource.Layout.item_painel_resumo_itens_do_pedido, null);

            // If Popular has not supplied a bottom-sheet frame, the inflated view is returned
            // without any sheet setup.
            if (_bottomSheet == null) return _contentView;

            ConfigurarBottomSheetResumoItensDoPedido();

            return _contentView;
        }

        /// <summary>
        /// Fills the total and profitability on every call. The header click handler is only wired
        /// when the header view differs from the one cached before.
        /// </summary>
        private void ConfigurarPainelTotalDoPedido()
        {
            _contentView.FindViewById<TextView>(Resource.Id.tv_valor_total_pedido).Text = _modeloPedido.ValorTotalFormatadoSemMoeda;
            DeterminarRentabilidadeDoPedido();
            var painelCabecalho = _contentView.FindViewById<View>(Resource.Id.detalhe_resumo_pedido);
            if (object.Equals(painelCabecalho, _painelCabecalho))
            {
                EsconderSombraDoPainel();
                return;
            }
            _painelCabecalho = painelCabecalho;

            // A handler is added only when the header view is new; two handlers would toggle
            // twice and cancel out.
            _painelCabecalho.Click += (sender, args) =>
            {
                // Dragging, settling and any other state are left alone, so a tap during an
                // animation has no effect.
                switch (BottomSheetBehavior.State)
                {
                    case BottomSheetBehavior.StateExpanded:
                        BottomSheetBehavior.State = BottomSheetBehavior.StateCollapsed;
                        break;
                    case BottomSheetBehavior.StateCollapsed:
                        BottomSheetBehavior.State = BottomSheetBehavior.StateExpanded;
                        break;
                }
            };

            EsconderSombraDoPainel();
        }

        private void DeterminarRentabilidadeDoPedido()
        {
            var indicadorRentabilidadeSubtotal = _contentView.FindViewById<ImageView>(Resource.Id.indicador_rentabilidade_pedido_total);
            var linhaConteudoRentabilidade = _contentView.FindViewById<View>(Resource.Id.painel_rentabilidade_pedido);
            var visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePresenter(indicadorRentabilidadeSubtotal, true);
            // The use case gets the logged-in company id, the presenter, the projected items and
            // the model's profitability configuration id, which is null when the model has none.
            // The presenter then decides whether the profitability row shows.
            var resultadoRentabilidade = DeterminarRentabilidadeDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, visibilidadeRentabilidadePresenter).Executar(ObterItensParaCalcularRentabilidade(), _modeloPedido.ConfiguracaoRentabilidade?.Id); 
            visibilidadeRentabilidadePresenter.ExibirLinhaDaRentabilidade(linhaConteudoRentabilidade, resultadoRentabilidade);
        }

        /// <summary>
        /// Builds one ItemPedidoStruct per item from its calculated quantity and net price, minimum
        /// and table price, and seller discounts. Promotion and policy discounts become rule
        /// structs that carry only the applied discount. Those two rule sequences stay
        /// unmaterialized Select queries, so they read the item's discounts whenever they are
        /// enumerated.
        /// </summary>
        private List<IItemPedido> ObterItensParaCalcularRentabilidade() {
            return _modeloPedido.Itens.Select(item => new ItemPedidoStruct(
                quantidade: item.QuantidadeCalculada,
                precoFinal: item.PrecoLiquidoCalculado,
                precoMinimo: item.PrecoMinimo,
                produtoPrecoTabela: item.ProdutoPrecoTabela,
                descontos: item.DescontosEAcrescimosDoVendedor.ToList(),
                pedidoId: _modeloPedido.Id
            ){RegrasItemPedidoPromocao = item.DescontosDePromocao.Select(x => new RegraItemPedidoStruct{Desconto = x.DescontoAplicado}),
            RegrasItemPedidoPolitica = item.DescontosDePolitica.Select(x => new RegraItemPedidoStruct{Desconto = x.DescontoAplicado})
            }).ToList<IItemPedido>();
        }

        private void ConfigurarRecyclerViewItensDoPedido()
        {
            _recyclerViewItensDoPedido = _contentView.FindViewById<RecyclerView>(Resource.Id.itens_do_pedido_recyclerview);

            _recyclerViewItensDoPedido.SetLayoutManager(new LinearLayoutManager(_context));
            _recyclerViewItensDoPedido.SetAdapter(_resumoItensPedidoRecyclerViewAdapter);
            // The listener gets this fragment, through IResumoItensPedidoScrollListener, and the
            // sheet behavior, so scrolling can toggle the header shadow.
            _recyclerViewItensDoPedido.AddOnScrollListener(new ResumoItensPedidoListener(this, BottomSheetBehavior));
        }

        /// <summary>
        /// The same setup runs from OnCreateView and from each update while the fragment is
        /// attached.
        /// </summary>
        private void ConfigurarBottomSheetResumoItensDoPedido()
        {
            var botoesTamanho = UtilsAndroid.ConverterDpParaPixel(Context, 56);
            var margemTopo = UtilsAndroid.ConverterDpParaPixel(Context, 24);
            var heightDisplay = Context.Resources.DisplayMetrics.HeightPixels;

            
            // Example: on a 2000 px display at density 2, the 24 dp top margin is 48 px, the 56 dp
            // buttons are 112 px, and 5% of the height is 100 px. The sheet height is then 2000 -
            // 48 - 112 - 100 = 1740 px.
            _bottomSheet.LayoutParameters.Height = (heightDisplay - margemTopo) - botoesTamanho - (int)(heightDisplay * 0.05);
            _bottomSheet.RequestLayout();

            BottomSheetBehavior = BottomSheetBehavior.From(_bottomSheet);
            // The collapsed sheet peeks 85 dp when the order has items and 70 dp when it is empty.
            BottomSheetBehavior.PeekHeight = UtilsAndroid.ConverterDpParaPixel(Context, _modeloPedido.Itens.Any() ? 85 : 70);

            _resumoItensPedidoBottomSheetCallBack = new ResumoItensPedidoBottomSheetCallback(_contentView, _coordinatorLayout, EsconderSombraDoPainel);

            // The starting alpha matches the 0 to 180 range that OnSlide uses, so no jump happens
            // on the first drag.
            if (BottomSheetBehavior.State == BottomSheetBehavior.StateCollapsed)
            {
                _coordinatorLayout.Background.Alpha = 0;
            }

            if (BottomSheetBehavior.State == BottomSheetBehavior.StateExpanded)
            {
                _coordinatorLayout.Background.Alpha = 180;
            }

            BottomSheetBehavior.SetBottomSheetCallback(_resumoItensPedidoBottomSheetCallBack);
            // The collapsed callback is invoked by hand so the shadow starts hidden, whatever
            // state the sheet is in.
            _resumoItensPedidoBottomSheetCallBack.OnStateChanged(_bottomSheet, BottomSheetBehavior.StateCollapsed);

            ConfigurarPainelTotalDoPedido();

            if (_modeloPedido != null)
            {
                ConfigurarRecyclerViewItensDoPedido();
            }
        }

        public void AtualizarDadosDoPedido(
            CoordinatorLayout coordinator,
            LinearLayout botoesPedido,
            ModeloPedido modeloPedido,
            Dictionary<int, float> produtosBloqueadoPorEstoqueZerado = null)
        {
            _modeloPedido = modeloPedido;
            coordinator.Visibility = ViewStates.Visible;
            ((ViewGroup.MarginLayoutParams)botoesPedido.LayoutParameters).BottomMargin = UtilsAndroid.ConverterDpParaPixel(_context, 100);
            // The adapter must exist before the sheet setup, because that setup attaches it to the
            // RecyclerView.
            CriarAdapter();
            // Context is null while the fragment is detached. In that case only the adapter data
            // is updated.
            if (Context != null) ConfigurarBottomSheetResumoItensDoPedido();
            _resumoItensPedidoRecyclerViewAdapter.AtualizarDadosDoAdapter(_modeloPedido);
            _resumoItensPedidoRecyclerViewAdapter.NotifyDataSetChanged();
            // A null dictionary skips the stock check entirely.
            VerificarProdutosBloqueadoPorEstoqueZerado(produtosBloqueadoPorEstoqueZerado);
        }

        /// <summary>
        /// Same flow as AtualizarDadosDoPedido, but it leaves the button margin unchanged and skips
        /// the zero-stock check.
        /// </summary>
        public void AtualizarDadosDoPedidoFinalizado(CoordinatorLayout coordinator, ModeloPedido modeloPedido)
        {
            coordinator.Visibility = ViewStates.Visible;
            _modeloPedido = modeloPedido;
            CriarAdapter();
            if (Context != null) ConfigurarBottomSheetResumoItensDoPedido();
            _resumoItensPedidoRecyclerViewAdapter.AtualizarDadosDoAdapter(_modeloPedido);
            _resumoItensPedidoRecyclerViewAdapter.NotifyDataSetChanged();
        }

        private void VerificarProdutosBloqueadoPorEstoqueZerado(Dictionary<int, float> produtosBloqueadoPorEstoqueZerado)
        {
            if (produtosBloqueadoPorEstoqueZerado != null)
            {
                _resumoItensPedidoRecyclerViewAdapter.VerificarProdutosBloqueadosPorEstoqueZerado(produtosBloqueadoPorEstoqueZerado);
            }
        }

        /// <summary>
        /// Only the first call builds the adapter. Later calls keep its profitability id, display
        /// flags and DescontosView from that first model; newer models reach it through
        /// AtualizarDadosDoAdapter.
        /// </summary>
        private void CriarAdapter()
        {
            if (_resumoItensPedidoRecyclerViewAdapter == null)
            {
                _resumoItensPedidoRecyclerViewAdapter = new ResumoItensPedidoRecyclerViewAdapter(
                    _context,
                    _modeloPedido.ConfiguracaoRentabilidade?.Id,
                    _itemSelecionado,
                    _modeloPedido,
                    _layoutInflater,
                    _exibirEstoque,
                    _possuiAcessoAoSaldoFlex);
                // This adds the event's delegate as it is at this moment. Handlers subscribed to
                // the fragment's DescontosEmLoteClicado later are not forwarded.
                _resumoItensPedidoRecyclerViewAdapter.DescontosEmLoteClicado += DescontosEmLoteClicado;
                _resumoItensPedidoRecyclerViewAdapter.DescontosView = DescontosView;
                // This lambda reads SaldoFlexClicado when the click fires, so later subscribers
                // are reached. It re-raises the click with the fragment as sender and empty args.
                _resumoItensPedidoRecyclerViewAdapter.SaldoFlexClicado += (a, b) =>
                {
                    SaldoFlexClicado?.Invoke(this, EventArgs.Empty);
                };
            }
        }

        public void ExibirSombraDoPainel()
        {
            _contentView.FindViewById<View>(Resource.Id.shadow).Visibility = ViewStates.Visible;
        }

        public void EsconderSombraDoPainel()
        {
            _contentView.FindViewById<View>(Resource.Id.shadow).Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// With no items, visibility is left as it was. The same holds for the hide method below.
        /// </summary>
        public void ExibirResumoSeExistirItensNoPedido()
        {
            if (VerificarSePedidoContemItens())
            {
                _coordinatorLayout.Visibility = ViewStates.Visible;
            }
        }

        public void EsconderResumoSeExistirItensNoPedido()
        {
            if (VerificarSePedidoContemItens())
            {
                _coordinatorLayout.Visibility = ViewStates.Gone;
            }
        }

        private bool VerificarSePedidoContemItens()
        {
            return _modeloPedido.Itens.Any();
        }
    }
}
