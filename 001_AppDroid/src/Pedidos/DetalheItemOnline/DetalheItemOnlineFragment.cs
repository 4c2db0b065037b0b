/*
 * Shows one order item fetched online. Ids from the host activity's intent are used to build the
 * view model, and the fragment then observes two LiveData streams. Screen-state updates switch
 * between the loading view, the error view and the scrollable content. Each item model fills the
 * text views, inflates discount, grade and quantity rows into panels, and shows or hides each
 * section. Inflated rows are tracked so the next model can drop them, and the order model is kept
 * so "Ver mais" can hand the item's grade entries to another screen through static fields.
 */
using AndroidX.Fragment.App;
using Android.Views;
using Android.OS;
using AndroidX.Lifecycle;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;
using App.Droid.Utils;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using App.Droid.Utils.Extensions;
using Android.Views.Animations;
using Android.Animation;
using Android.Widget;
using AndroidX.Core.Widget;
using Google.Android.Material.Tabs;
using App.Droid.Utils.Componentes.Estados;
using Core.Pedidos.DetalheItemOnline.Models;
using App.Droid.Utils.Menu;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using App.Droid.Pedidos.GradeV3.ItensDeGradeAdicionados;
using App.Droid.Extensions;
using App.Droid.Utils.Componentes;

namespace App.Droid.Pedidos.DetalheItemOnline
{
    public class DetalheItemOnlineFragment : Fragment
    {
        /// <summary>
        /// Kept as a field after the builder creates it. Only selections of the Home item have any
        /// effect, through AoSelecionarItem.
        /// </summary>
        private MenuProvider _menuProvider;
        private DetalheItemOnlineViewModelAndroid _viewModel;
        private NestedScrollView _scrollView;
        private CarregamentoView _cvCarregamento;
        private ErroView _evErro;
        private ModeloPedido _modeloPedido;
        private ModeloItemPedido _modeloItemPedido;
        private TextView _tvNomeProduto;
        private TextView _tvCodigoProduto;
        private TextView _tvPrecoProduto;
        private TextView _tvTabela;
        private TextView _tvTributacoes;
        private TextView _tvInformacoesProduto;
        private TextView _tvInfoAdicionais;
        private TextView _tvCotacao;
        private TextView _tvSaldoFlex;
        private TextView _tvSubtotal;
        private TextView _tvDesconto;
        private ImageView _imgProduto;
        private TextView _tvTextoPainelDescontosPromocao;
        private TextView _tvTextoPainelDescontosPolitica;
        private TextView _tvTextoPainelCupomEcommerce;
        private LinearLayout _llPainelDescontosPromocao;
        private LinearLayout _llPainelDescontosPolitica;
        private LinearLayout _llPainelCupomEcommerce;
        private LinearLayout _llEspacoCotacao;
        private LinearLayout _llEspacoDesconto;
        private LinearLayout _llEspacoSaldoFlex;
        private LinearLayout _llEspacoTributacao;
        private LinearLayout _llEspacoInformacoesAdicionais;
        private LinearLayout _llEspacoProduto;
        private LinearLayout _llEspacoQuantidade;
        private View _vProdutoInfo;
        private ImageView _ivRentabilidade;
        private BotaoPeltaro _btmVerMais;
        /// <summary>
        /// Records every row inflated at runtime by ExibirDesconto, CriarItemGrade and
        /// AdicionandoQuantidadeTotal. RemoverViewsAdicionadas uses this list to detach each row
        /// from whatever panel it was added to.
        /// </summary>
        private readonly List<View> _viewsAdicionadas = new List<View>();

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // attachToRoot is false because the fragment manager adds the returned view to the
            // container itself.
            return inflater.Inflate(Resource.Layout.fragment_det_item_online, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            // Order matters here. The view model must exist before the observers and the load call
            // use it, and the loading, error and scroll views must be found before the state
            // observer touches them.
            InicializarViewModel();
            ConfigurarToolbar();
            InicializarLayouts(view);
            ConfigurarObservers();
            CarregarDadosViewModel();
        }
        
        private void InicializarViewModel()
        {
            var intent = RequireActivity().Intent;
            if (intent == null)
            {
                return;
            }

            // A missing extra reads as 0.
            var itemPedidoId = intent.GetIntExtra(DetalheItemOnlineActivity.ParametroItemPedidoID, 0);
            var pedidoId = intent.GetIntExtra(DetalheItemOnlineActivity.ParametroPedidoID, 0);

            // Both ids reach the view model through the factory lambda handed to ObterViewModel.
            _viewModel = this.ObterViewModel(() => new DetalheItemOnlineViewModelAndroid(itemPedidoId, pedidoId));
        }

        private void ConfigurarToolbar()
        {
            // Menu events for this fragment go through AoSelecionarItem. The provider is bound to
            // the view lifecycle at the Resumed state.
            _menuProvider = new MenuProviderBuilder().CriarFragmentProvider(this, ViewLifecycleOwner, Lifecycle.State.Resumed)
                .AoSelecionarItem(AoSelecionarItem)
                .Build();

            // Placeholder title, shown until an item model arrives and replaces it with
            // TituloTela.
            RequireActivity().Title = "Orçamento Online";
        }

        private void InicializarLayouts(View view)
        {
            _scrollView = view.FindViewById<NestedScrollView>(Resource.Id.nsvInformacoesProduto);
            _cvCarregamento = view.FindViewById<CarregamentoView>(Resource.Id.cvCarregamento);
            _evErro = view.FindViewById<ErroView>(Resource.Id.evErro);
        }

        private void ConfigurarObservers()
        {
            // Each state shows one of the loading view, the content scroll view and the error
            // view, and hides the other two.
            _viewModel.EstadoTela.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<UiState>(state =>
            {
                switch (state)
                {
                    // The error view is hidden here and on success, so it does not stay visible
                    // after a retry.
                    case UiState.Carregando _:
                        _evErro.ExibirView(false);
                        ConfigurarLayoutCarregamento();
                        _scrollView.ExibirView(false);
                        break;
                    case UiState.Sucesso _:
                        _evErro.ExibirView(false);
                        _cvCarregamento.ExibirView(false);
                        _scrollView.ExibirView(true);
                        break;
                    case UiState.Erro erro:
                        _cvCarregamento.ExibirView(false);
                        _scrollView.ExibirView(false);
                        ConfigurarMensagemErro(erro);
                        break;
                }
            }));

            // A null model is ignored, so the previous content stays on screen.
            _viewModel.Informacoes.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<DetalheItemOnlineModel>(item =>
           {
               if (item == null)
               {
                   return;
               }
               // Grade, quantity and discount rows added for a previous item are removed before
               // the new item's rows are appended.
               RequireActivity().Title = item.TituloTela;

               ConfigurarViews(item);
           }));
        }

        private void ConfigurarViews(DetalheItemOnlineModel item)
        {
            // Views are looked up again for each model, before any of them is written.
            CarregarViews();
            // Stored for AoClicarEmVerMais, which reads the order's grade entries for this item.
            _modeloPedido = item.ModeloPedido;
            _modeloItemPedido = item.ModeloItemPedido;

            _tvNomeProduto.Text = item.ProdutoNome;
            _tvCodigoProduto.Text = item.ProdutoCodigo;
            _tvPrecoProduto.Text = item.PrecoLiquido;
            _tvTabela.Text = item.PrecoTabela;
            _tvTributacoes.Text = item.Tributacoes;
            _tvInformacoesProduto.Text = item.Observacao;
            _tvInfoAdicionais.Text = item.InformacoesAdicionais;
            _tvCotacao.Text = item.Cotacao;
            _tvSaldoFlex.Text = item.SaldoFlex;
            _tvSubtotal.Text = item.SubTotal;
            _tvDesconto.Text = item.DescontosEAcrescimosDoVendedor;

            // The profitability icon is set only when the model asks for it. Otherwise the icon
            // the view already shows is left unchanged.
            if (item.ExibirRentabilidade)
            {
                _ivRentabilidade.SetImageResource(item.Rentabilidade.ObterIconeRentabilidade());
            }

            // Old rows are removed first, then discount rows are added, then grade rows followed
            // by the total row in the quantity panel. This keeps the total below the grade rows.
            RemoverViewsAdicionadas();
            ExibirDesconto(item.DescontoDaPromocao, _llPainelDescontosPromocao);
            ExibirDesconto(item.DescontoDaPolitica, _llPainelDescontosPolitica);

            CriarItemGrade(item);
            AdicionandoQuantidadeTotal(item);
            // Visibility is applied after the rows are built, so it also hides discount panels
            // whose lists are empty.
            ControlarExibicao(item);

            if (!string.IsNullOrWhiteSpace(item.CaminhoDaImagem))
            {
                // A blank path skips loading, and ControlarExibicao has already hidden the image
                // view in that case.
                ImagemService.Make(RequireActivity()).Carregar(item.CaminhoDaImagem).Em(_imgProduto);
            }

            if (item.DeveExibirBotaoVerMais)
            {
                // Removing the handler before adding it keeps a single handler when several models
                // arrive while the button is shown.
                _btmVerMais.OnButtonClickListener -= AoClicarEmVerMais;
                _btmVerMais.OnButtonClickListener += AoClicarEmVerMais;
            }
        }

        private void AoClicarEmVerMais(object sender, BotaoPeltaro.OnButtonClickArgs e)
        {
            // Data reaches the next screen through its static fields, which are set before
            // StartActivity. _modeloPedido and _modeloItemPedido must already hold models from
            // ConfigurarViews. Only order items in the same GrupoGrade as this item are passed,
            // materialized as a list.
            var intent = new Intent(RequireActivity(), typeof(ItensDeGradeAdicionadosActivity));
            ItensDeGradeAdicionadosActivity.ModeloItemPedidoAgregador = _modeloItemPedido;
            ItensDeGradeAdicionadosActivity.ModeloItensPedido = _modeloPedido.ItensDeGrade(_modeloItemPedido.GrupoGrade).ToList();
            StartActivity(intent);
        }

        private void ExibirDesconto(List<DetalheItemDescontoModel> lista, LinearLayout painelDeDescontos)
        {
            // Adds one el_promocao row per discount, each with a star icon drawn in the MineShaft
            // colour plus the discount's label and value. An empty list adds nothing.
            foreach (var item in lista)
            {
                // Inflated without a parent, then added to the panel passed in and recorded for
                // later removal.
                var linearLayoutPromocoes = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.el_promocao, null);
                var ivIconePromocao = linearLayoutPromocoes.FindViewById<AndroidX.AppCompat.Widget.AppCompatImageView>(Resource.Id.ivPromocao);
                var tvPainelNomePromocao = linearLayoutPromocoes.FindViewById<TextView>(Resource.Id.tvPainelNomePromocao);
                var tvPainelValorPromocao = linearLayoutPromocoes.FindViewById<TextView>(Resource.Id.tvPainelValorPromocao);

                ivIconePromocao.SetImageDrawable(ImageUtils.DrawableMaker(ivIconePromocao, Resource.Drawable.ic_estrela_promocao_v3, Cores.MineShaft));
                tvPainelNomePromocao.Text = item.DescontoLabel;
                tvPainelValorPromocao.Text = item.DescontoValor;
                painelDeDescontos.AddView(linearLayoutPromocoes);
                _viewsAdicionadas.Add(linearLayoutPromocoes);
            }
        }

        /// <summary>
        /// Sections are shown only when they have content, and blank strings count as empty.
        /// </summary>
        private void ControlarExibicao(DetalheItemOnlineModel item)
        {
            _tvCodigoProduto.ExibirView(!string.IsNullOrWhiteSpace(item.ProdutoCodigo));
            // Cotação is hidden only when ProdutoMoeda is exactly the string "0". Null or any
            // other value shows it.
            _llEspacoCotacao.ExibirView(item.ProdutoMoeda != "0");
            _llEspacoDesconto.ExibirView(!string.IsNullOrWhiteSpace(item.DescontosEAcrescimosDoVendedor));
            _llEspacoSaldoFlex.ExibirView(item.PossuiAcessoAoSaldoFlex);
            _llEspacoTributacao.ExibirView(!string.IsNullOrWhiteSpace(item.Tributacoes));
            _llEspacoInformacoesAdicionais.ExibirView(!string.IsNullOrWhiteSpace(item.InformacoesAdicionais));
            _llEspacoProduto.ExibirView(!string.IsNullOrWhiteSpace(item.Observacao));
            // Shown only when both the additional information and the observation are non-blank.
            // If one is filled and the other is blank, it is hidden.
            _vProdutoInfo.ExibirView(!string.IsNullOrWhiteSpace(item.InformacoesAdicionais) && !string.IsNullOrWhiteSpace(item.Observacao));
            _imgProduto.ExibirView(!string.IsNullOrWhiteSpace(item.CaminhoDaImagem));
            _tvTextoPainelDescontosPromocao.ExibirView(item.DescontoDaPromocao.Any());
            _llPainelDescontosPromocao.ExibirView(item.DescontoDaPromocao.Any());
            _tvTextoPainelDescontosPolitica.ExibirView(item.DescontoDaPolitica.Any());
            _llPainelDescontosPolitica.ExibirView(item.DescontoDaPolitica.Any());
            _tvTextoPainelCupomEcommerce.ExibirView(!string.IsNullOrWhiteSpace(item.DescontoCupomEcommerce));
            _llPainelCupomEcommerce.ExibirView(!string.IsNullOrWhiteSpace(item.DescontoCupomEcommerce));
            _btmVerMais.ExibirView(item.DeveExibirBotaoVerMais);
        }

        /// <summary>
        /// Adds one row per model holding the total type and amount, both in the SunsetOrange
        /// colour. The row is appended to the quantity panel after any grade rows and recorded for
        /// removal.
        /// </summary>
        private void AdicionandoQuantidadeTotal(DetalheItemOnlineModel item)
        {
            var linearLayoutQuantidade = LayoutInflater.Inflate(Resource.Layout.el_quantidade, null) as LinearLayout;
            var tvTipoQuantidadade = linearLayoutQuantidade.FindViewById<TextView>(Resource.Id.tvTipoQuantidadadeEnd);
            var tvQuantidade = linearLayoutQuantidade.FindViewById<TextView>(Resource.Id.tvQuantidadeEnd);

            tvTipoQuantidadade.Text = item.TipoTotal;
            tvTipoQuantidadade.SetTextColor(RequireActivity().ObterCor(Resource.Color.SunsetOrange));

            tvQuantidade.Text = item.QuantidadeTotal;
            tvQuantidade.SetTextColor(RequireActivity().ObterCor(Resource.Color.SunsetOrange));

            _llEspacoQuantidade.AddView(linearLayoutQuantidade);
            _viewsAdicionadas.Add(linearLayoutQuantidade);
        }

        private void CriarItemGrade(DetalheItemOnlineModel item)
        {
            // GradeV3 shows at most the first five grade items, while other versions show all of
            // them. For example, 8 items give 5 rows under GradeV3 and 8 rows under any other
            // version.
            var itensDeGradeComPrecosEspecificos = item.VersaoGrade == VersaoGrade.GradeV3 ? item.ItensGrade.Take(5) : item.ItensGrade;
            foreach (var itemGrade in itensDeGradeComPrecosEspecificos)
            {
                var linearLayoutGrade = LayoutInflater.Inflate(Resource.Layout.el_grade, null);
                var tvPainelGradeSaldo = linearLayoutGrade.FindViewById<TextView>(Resource.Id.tvNomeGradeEnd);
                // The item's name goes into the tvPrecoGradeEnd view, and its quantity goes into
                // tvNomeGradeEnd, held as tvPainelGradeSaldo.
                linearLayoutGrade.FindViewById<TextView>(Resource.Id.tvPrecoGradeEnd).Text = itemGrade.Nome;
                var tvPainelGradePreco = linearLayoutGrade.FindViewById<TextView>(Resource.Id.tvValoresGradeEnd);
                tvPainelGradePreco.Text = itemGrade.Preco;
                // A blank price hides its text view instead of showing an empty value.
                tvPainelGradePreco.ExibirView(!string.IsNullOrWhiteSpace(itemGrade.Preco));
                tvPainelGradeSaldo.Text = itemGrade.Quantidade;

                // The icon for the item's TipoRentabilidade is set and made visible only for items
                // with specific prices.
                if (itemGrade.PrecosEspecificos)
                {
                    var ivIconePrecoEspecifico = linearLayoutGrade.FindViewById<ImageView>(Resource.Id.ivIconePrecoEspecificoEnd);
                    int iconeId = itemGrade.TipoRentabilidade.ObterIconeRentabilidade();
                    ivIconePrecoEspecifico.SetImageResource(iconeId);
                    ivIconePrecoEspecifico.Visibility = ViewStates.Visible;
                }

                _llEspacoQuantidade.AddView(linearLayoutGrade);
                _viewsAdicionadas.Add(linearLayoutGrade);
            }
        }

        private void ConfigurarLayoutCarregamento()
        {
            // The texts are set every time a loading state arrives, just before the view is shown.
            _cvCarregamento.ConfigurarTitulo("Buscando informações...");
            _cvCarregamento.ConfigurarMensagem("Por favor, aguarde um instante");
            _cvCarregamento.ExibirView(true);
        }

        private void ConfigurarMensagemErro(UiState.Erro erro)
        {
            // The icon and title come from the error state itself.
            _evErro.ConfigurarIcone(erro.Icone);
            _evErro.ConfigurarTitulo(erro.Titulo);
            _evErro.ExibirView(true);
        }

        private void RemoverViewsAdicionadas()
        {
            // Views that no longer have a parent are skipped by the null-conditional call.
            // Clearing the list afterwards keeps each row from being handled twice.
            foreach (var view in _viewsAdicionadas)
            {
                (view.Parent as ViewGroup)?.RemoveView(view);
            }
            _viewsAdicionadas.Clear();
        }

        private void CarregarDadosViewModel()
        {
            // Results come back through the EstadoTela and Informacoes observers, which are
            // registered before this call.
            _viewModel.CarregarDados();
        }

        private void AoSelecionarItem(IMenuItem menuItem)
        {
            // The Home (up) item closes the host activity. Every other item is ignored.
            if (menuItem.ItemId == Android.Resource.Id.Home)
            {
                RequireActivity().Finish();
            }
        }

        private void CarregarViews()
        {
            // Lookups go through the host activity, so these ids are found only once the
            // fragment's layout is in the activity's view hierarchy. A missing id yields null.
            var activity = RequireActivity();
            _tvNomeProduto = activity.FindViewById<TextView>(Resource.Id.tvNomeProdutoEnd);
            _tvCodigoProduto = activity.FindViewById<TextView>(Resource.Id.tvCodigoProdutoEnd);
            _tvPrecoProduto = activity.FindViewById<TextView>(Resource.Id.tvPrecoProdutoEnd);
            _tvTabela = activity.FindViewById<TextView>(Resource.Id.tvTabelaEnd);
            _tvTributacoes = activity.FindViewById<TextView>(Resource.Id.tvTributacoesEnd);
            _tvInformacoesProduto = activity.FindViewById<TextView>(Resource.Id.tvInformacoesProdutoEnd);
            _tvInfoAdicionais = activity.FindViewById<TextView>(Resource.Id.tvInfoAdicionaisEnd);
            _tvCotacao = activity.FindViewById<TextView>(Resource.Id.tvCotacaoEnd);
            _tvSaldoFlex = activity.FindViewById<TextView>(Resource.Id.tvSaldoFlexEnd);
            _tvSubtotal = activity.FindViewById<TextView>(Resource.Id.tvSubtotalEnd);
            _tvDesconto = activity.FindViewById<TextView>(Resource.Id.tvDescontoEnd);
            _imgProduto = activity.FindViewById<ImageView>(Resource.Id.imgProdutoEnd);

            _tvTextoPainelDescontosPromocao = activity.FindViewById<TextView>(Resource.Id.tvTextoPainelDescontosPromocao);
            _llPainelDescontosPromocao = activity.FindViewById<LinearLayout>(Resource.Id.llPainelDescontosPromocao);
            _tvTextoPainelDescontosPolitica = activity.FindViewById<TextView>(Resource.Id.tvTextoPainelDescontosPolitica);
            _llPainelDescontosPolitica = activity.FindViewById<LinearLayout>(Resource.Id.llPainelDescontosPolitica);
            _tvTextoPainelCupomEcommerce = activity.FindViewById<TextView>(Resource.Id.tvTextoPainelCupomEcommerce);
            _llPainelCupomEcommerce = activity.FindViewById<LinearLayout>(Resource.Id.llPainelCupomEcommerce);

            _llEspacoCotacao = activity.FindViewById<LinearLayout>(Resource.Id.llEspacoCotacaoEnd);
            _llEspacoDesconto = activity.FindViewById<LinearLayout>(Resource.Id.llEspacoDescontoEnd);
            _llEspacoSaldoFlex = activity.FindViewById<LinearLayout>(Resource.Id.llEspacoSaldoFlexEnd);
            _llEspacoTributacao = activity.FindViewById<LinearLayout>(Resource.Id.llEspacoTributacaoEnd);
            _llEspacoQuantidade = activity.FindViewById<LinearLayout>(Resource.Id.llEspacoQuantidadeEnd);
            _llEspacoInformacoesAdicionais = activity.FindViewById<LinearLayout>(Resource.Id.llEspacoInformacoesAdicionaisEnd);
            _llEspacoProduto = activity.FindViewById<LinearLayout>(Resource.Id.llEspacoProdutoEnd);

            _vProdutoInfo = activity.FindViewById<View>(Resource.Id.vProdutoInfo);
            _ivRentabilidade = activity.FindViewById<ImageView>(Resource.Id.ivRentabilidade);
            _btmVerMais = activity.FindViewById<BotaoPeltaro>(Resource.Id.btmVerMais);
        }
    }
}
