/*
 * Shows the details of one order item on an Android screen, and also holds a minimum-value warning
 * dialog and a status-history list adapter. The activity is started through Make, which passes an
 * item ID and an order ID as intent extras. OnCreate loads the order, the item and its product off
 * the UI thread, then fills the toolbar, text fields, product image, profitability icon, section
 * visibility and the two discount panels, in that order. Those steps share the loaded entities
 * through fields. The dialog formats a fixed warning message, and the adapter binds each history
 * entry to a row through its view holder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using App.Droid.Extensions;
using App.Droid.Metricas;
using App.Droid.Presenters;
using App.Droid.Utils;

using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.HistoricosDeStatus;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Produtos;
using Core.Produtos.Grades;
using Core.Produtos.Imagens;
using Core.SaldoFlex.Usecases;
using Core.TabelasDePreco;
using static Core.TabelasDePreco.TabelaPreco;

using System.Collections;
using Core.Impostos;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Core.CasasDecimais;

namespace App.Droid.Pedidos
{
    /// <summary>
    /// Each private method reads fields that OnCreate fills (order, item, product, company, flex
    /// access), so none of them may run before the background load finishes. They also depend on
    /// each other's order: ControlarExibicao reads text that ConfigurarTextViews has already
    /// written.
    /// </summary>
    [Activity(Label = "DetalheItemOrcamento")]
    public class DetalheItemOrcamento : AppCompatActivity
    {
        /// <summary>
        /// Intent-extra key that Make writes and OnCreate reads; both must use the same constant or
        /// the lookup falls back to 0.
        /// </summary>
        private const string ParametroItemPedidoID = "itemPedidoID";
        private const string ParametroPedidoID = "pedidoID";
        private ItemPedido _itemPedido;
        /// <summary>
        /// Kept as a field because ControlarExibicao later hides the taxes section based on the
        /// text written here.
        /// </summary>
        private TextView _tributacoes;
        private Pedido _pedido;
        /// <summary>
        /// Kept as a field so ControlarExibicao can hide it when the item has no product code.
        /// </summary>
        private TextView _codigoProduto;
        private Produto _produto;
        private TabelaPrecoGatewaySQLite _tabelaPrecoGateway;
        /// <summary>
        /// Logged-in company ID, used both by the price-table gateway and by the profitability use
        /// case factory.
        /// </summary>
        private int _empresaId;
        /// <summary>
        /// Computed once in OnCreate and reused by ConfigurarTextViews, to fill the value, and by
        /// ControlarExibicao, to hide the section.
        /// </summary>
        private bool _possuiAcessoAoSaldoFlex;

        /// <summary>
        /// async void because Android calls OnCreate as a plain override. The layout is set first
        /// so FindViewById works in every later step.
        /// </summary>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_detalhe_item_orcamento_pedido);

            MetricasAndroidFactory
                .Make(this)
                .LogarEvento("abriu_tela_detalhe_item_orcamento");

            // Database lookups run off the UI thread. Awaiting them guarantees _pedido,
            // _itemPedido and _produto are assigned before any view code below reads them.
            await AppTask.Run(() =>
            {
                // GetIntExtra returns 0 when the extra is absent, so an activity started without
                // Make looks up ID 0.
                var itemPedidoID = Intent.GetIntExtra(ParametroItemPedidoID, 0);
                var pedidoID = Intent.GetIntExtra(ParametroPedidoID, 0);

                _pedido = PedidoService.ObterPedido(pedidoID);
                // The item is located inside the loaded order's own item list, not queried
                // separately.
                _itemPedido = _pedido.Itens.FirstOrDefault(ip => ip.ID == itemPedidoID);
                _produto = Core.Infraestrutura.Database.MobileBD.bd.GetItem<Produto>(_itemPedido.ProdutoID);
            });

            // A missing product ends the screen: a toast explains it, the activity backs out, and
            // the return skips every configuration step that dereferences _produto.
            if (_produto is null)
            {
                ExibirMensagemDeProdutoSelecionadoInvalido();
                OnBackPressed();
                return;
            }

            _empresaId = Sessao.sessao.EmpresaLogada.ID;
            _tabelaPrecoGateway = new TabelaPrecoGatewaySQLite(_empresaId);
            _possuiAcessoAoSaldoFlex = Core.SaldoFlex.Usecases.PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(_pedido);

            // Order matters here. ConfigurarTextViews must come before ControlarExibicao, which
            // checks _tributacoes.Text and _codigoProduto. CarregarImagens also triggers the
            // profitability indicator once the image path lookup completes.
            ConfigurarToolbar();
            ConfigurarTextViews();
            await CarregarImagens();
            ControlarExibicao();

            ConfigurarDescontosDaPromocao();
            ConfigurarDescontosDaPolitica();
        }

        /// <summary>
        /// Static launcher that packs both IDs under the keys OnCreate reads, so callers need not
        /// know the extra names.
        /// </summary>
        public static void Make(Context contexto, int itemPedidoID, int pedidoID)
        {
            var intent = new Intent(contexto, typeof(DetalheItemOrcamento));
            intent.PutExtra(ParametroItemPedidoID, itemPedidoID);
            intent.PutExtra(ParametroPedidoID, pedidoID);
            contexto.StartActivity(intent);
        }

        private void ExibirMensagemDeProdutoSelecionadoInvalido()
        {
            var text = ApplicationContext.Resources.GetString(Resource.String.item_pedido_selecionado_nao_encontrado);
            Toast.MakeText(this, text, ToastLength.Long).Show();
        }

        /// <summary>
        /// Fills the promotion-discount panel. RemoveAllViews clears earlier rows so a repeated
        /// call does not duplicate them. Offline-created orders query rules through the ItemPedido
        /// gateway and others through the ItemPedidoOnline gateway. The cast gives both branches of
        /// the conditional the common type IEnumerable&lt;IRegraItemPedidoConsolidada&gt;.
        /// </summary>
        private void ConfigurarDescontosDaPromocao()
        {
            var txtViewTituloDescontosDaPromocao = FindViewById<TextView>(Resource.Id.txt_desconto_promocao);
            var painelDeDescontos = FindViewById<LinearLayout>(Resource.Id.layout_desconto_promocao);
            painelDeDescontos.RemoveAllViews();

            var regraItemPedidoConsolidadas = _pedido.CadastradoOffline
                 ? new RegraItemPedidoGatewaySQLite<ItemPedido>().BuscarRegraItemPedidoConsolidadaPorItemPedidoID(_itemPedido.ID)
                 : (IEnumerable<IRegraItemPedidoConsolidada>)(new RegraItemPedidoGatewaySQLite<ItemPedidoOnline>().BuscarRegraItemPedidoConsolidadaPorItemPedidoID(_itemPedido.ID));

            // With no rules, both the title and the panel are hidden and no rows are inflated.
            if (regraItemPedidoConsolidadas.None())
            {
                txtViewTituloDescontosDaPromocao.Visibility = ViewStates.Gone;
                painelDeDescontos.Visibility = ViewStates.Gone;
                return;
            }

            txtViewTituloDescontosDaPromocao.Visibility = ViewStates.Visible;
            painelDeDescontos.Visibility = ViewStates.Visible;
            ConfigurarCamposDeDescontos(regraItemPedidoConsolidadas, painelDeDescontos);
        }

        /// <summary>
        /// Same flow as ConfigurarDescontosDaPromocao, but it calls the Politica query and targets
        /// the policy title and panel.
        /// </summary>
        private void ConfigurarDescontosDaPolitica()
        {
            var txtViewTituloDescontosDaPolitica = FindViewById<TextView>(Resource.Id.txt_desconto_politica);
            var painelDeDescontos = FindViewById<LinearLayout>(Resource.Id.layout_desconto_politica);
            painelDeDescontos.RemoveAllViews();

            var regraItemPedidoConsolidadas = _pedido.CadastradoOffline
                 ? new RegraItemPedidoGatewaySQLite<ItemPedido>().BuscarRegraItemPedidoConsolidadaPoliticaPorItemPedidoID(_itemPedido.ID)
                 : (IEnumerable<IRegraItemPedidoConsolidada>)(new RegraItemPedidoGatewaySQLite<ItemPedidoOnline>().BuscarRegraItemPedidoConsolidadaPoliticaPorItemPedidoID(_itemPedido.ID));

            if (regraItemPedidoConsolidadas.None())
            {
                txtViewTituloDescontosDaPolitica.Visibility = ViewStates.Gone;
                painelDeDescontos.Visibility = ViewStates.Gone;
                return;
            }

            txtViewTituloDescontosDaPolitica.Visibility = ViewStates.Visible;
            painelDeDescontos.Visibility = ViewStates.Visible;
            ConfigurarCamposDeDescontos(regraItemPedidoConsolidadas, painelDeDescontos);
        }

        /// <summary>
        /// Inflates one row per rule and appends it to the given panel. For each row it sets a
        /// tinted discount icon, a label from PoliticaPresenter and the value. The value is
        /// DescontoAplicado passed through ObterValorAbsolutoDoDesconto and then formatted with the
        /// policy-discount symbol. Rows are inflated with a null root, so they get layout params
        /// only when AddView attaches them.
        /// </summary>
        private void ConfigurarCamposDeDescontos(IEnumerable<IRegraItemPedidoConsolidada> regraItemPedidoConsolidadas, LinearLayout painelDeDescontos)
        {
            foreach (var regraItemPedidoConsolidada in regraItemPedidoConsolidadas)
            {
                var viewCamposItemDesconto = (LinearLayout)LayoutInflater.Inflate(Resource.Layout.campos_desconto_detalhe_item_pedido, null);

                // The AppCompatImageView is used through its ImageView base type, which is what
                // ImageUtils.DrawableMaker receives.
                var ivIconeDesconto = (ImageView)viewCamposItemDesconto.FindViewById<AppCompatImageView>(Resource.Id.icone_desconto_item_detalhe);
                ivIconeDesconto.SetImageDrawable(ImageUtils.DrawableMaker(ivIconeDesconto, Resource.Drawable.action_descontos, Cores.MineShaft));

                viewCamposItemDesconto.FindViewById<TextView>(Resource.Id.txt_label_desconto_item_detalhe).Text = PoliticaPresenter.ObterLabelDoDesconto(regraItemPedidoConsolidada);
                var txtViewValorDesconto = viewCamposItemDesconto.FindViewById<TextView>(Resource.Id.txt_valor_desconto_item_pedido);
                var valorAbsoluto = DescontoMedioPresenter.ObterValorAbsolutoDoDesconto(regraItemPedidoConsolidada.DescontoAplicado);
                txtViewValorDesconto.Text = $"{CamposDoItemDoPedido.DescontoDePolitica.ApresentarComSimbolo(valorAbsoluto)}";

                painelDeDescontos.AddView(viewCamposItemDesconto);
            }
        }

        /// <summary>
        /// Installs the toolbar as the support action bar with a back arrow, which
        /// OnOptionsItemSelected handles through the Home ID. The toolbar title is taken from the
        /// order's ToString.
        /// </summary>
        private void ConfigurarToolbar()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar_detalhe_item_pedido);

            SetSupportActionBar(toolbar);
            SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_black_24dp);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowTitleEnabled(false);

            toolbar.Title = _pedido.ToString();
        }

        /// <summary>
        /// Fills every static text field from the item and product. The net price uses the item's
        /// currency, while the total is always formatted with the currency argument "0". The flex
        /// balance is written only when the user has access and the layout actually contains that
        /// view; the null check guards layouts without it.
        /// </summary>
        private void ConfigurarTextViews()
        {
            var txtNomeProduto = FindViewById<TextView>(Resource.Id.txt_nome_produto);
            _codigoProduto = FindViewById<TextView>(Resource.Id.txt_diferenca_codigo_produto);
            var txtVendaLiquida = FindViewById<TextView>(Resource.Id.txt_valor_venda_liquida);
            var txtTabelaDePreco = FindViewById<TextView>(Resource.Id.txt_tabela_de_preco);
            _tributacoes = FindViewById<TextView>(Resource.Id.tv_tributacoes);
            var txtObservacaoPedido = FindViewById<TextView>(Resource.Id.txt_observacao_item);
            var txtInformacoesAdicionais = FindViewById<TextView>(Resource.Id.txt_informacoes_adicionais);
            var txtCotacao = FindViewById<TextView>(Resource.Id.txt_valor_cotacao);
            var tvSaldoFlex = FindViewById<TextView>(Resource.Id.tv_valor_saldo_flex);
            var txtTotal = FindViewById<TextView>(Resource.Id.txt_valor_total);

            txtNomeProduto.Text = _itemPedido.ProdutoNome;
            _codigoProduto.Text = _itemPedido.ProdutoCodigo;
            txtVendaLiquida.Text = CamposDoItemDoPedido.PrecoLiquido.ApresentarComMoeda(_itemPedido.PrecoFinal, _itemPedido.ProdutoMoeda);
            txtTabelaDePreco.Text = ObterTextoDaTabelaDePreco();
            _tributacoes.Text = ApresentarTributacoesDoItem.Executar(_itemPedido);
            txtObservacaoPedido.Text = _produto.Observacao;
            txtInformacoesAdicionais.Text = _itemPedido.InformacoesAdicionais;
            txtCotacao.Text = CamposDoItemDoPedido.CotacaoMoeda.Apresentar(_itemPedido.ValorCotacao);

            if (_possuiAcessoAoSaldoFlex && tvSaldoFlex != null)
            {
                // The flex balance is computed from the item's seller discount totals, then
                // formatted for display.
                tvSaldoFlex.Text = ObterSaldoFlexFormatadoUseCase.Executar(ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(_itemPedido));
            }

            txtTotal.Text = CamposDoItemDoPedido.TotalDoItem.ApresentarComMoeda(_itemPedido.Subtotal, "0");

            // These two helpers run last because they add to sections whose visibility
            // ControlarExibicao decides afterwards.
            ConfigurarTextViewDeDescontosEAcrescimosDoVendedor();
            ConfigurarAreaQuantidadeDeGrades();
        }

        /// <summary>
        /// Sets the section title from a string resource and the value from the same presenter
        /// ControlarExibicao uses to decide whether to hide the section.
        /// </summary>
        private void ConfigurarTextViewDeDescontosEAcrescimosDoVendedor()
        {
            var txtDescontosEAcrescimos = FindViewById<TextView>(Resource.Id.txt_valor_desconto_item_pedido);
            ConfigurarTextViewDoTituloDeDescontosEAcrescimos();
            txtDescontosEAcrescimos.Text = ApresentarDescontosEAcrescimosDoVendedorDoItem.Executar(_itemPedido);
        }

        private void ConfigurarTextViewDoTituloDeDescontosEAcrescimos()
        {
            var txtViewTitulo = FindViewById<TextView>(Resource.Id.txt_label_desconto_item_detalhe);
            txtViewTitulo.Text = this.ObterStringDoResource(Resource.String.title_descontos_e_acrescimos);
        }

        /// <summary>
        /// Builds "price - table" text. For example, a formatted table price P with a matching
        /// table T yields "P - T" using T's ToString. When no table matches, only P is returned.
        /// </summary>
        private string ObterTextoDaTabelaDePreco()
        {
            // Tables are fetched for the product's RepresentadaID, so the item's table is looked
            // up only among that product's tables.
            var tabelas = _tabelaPrecoGateway.BuscarTodasAsTabelas(_produto.RepresentadaID);
            var precoTabela = CamposDoProduto.PrecoTabela.ApresentarComMoeda(_itemPedido.ProdutoPrecoTabela, _itemPedido.ProdutoMoeda);

            var tabelaDePrecoDoItem = ObterTabelaDePrecoDoItem(tabelas);
            if (tabelaDePrecoDoItem is null)
            {
                return precoTabela;
            }

            return $"{precoTabela} - {tabelaDePrecoDoItem}";
        }

        /// <summary>
        /// A TabelaPrecoID of 0 maps to a new TabelaPadrao instead of a lookup. Any other ID is
        /// matched by ID and yields null when no table has it.
        /// </summary>
        private ITabelaPreco ObterTabelaDePrecoDoItem(IEnumerable<ITabelaPreco> tabelas)
        {
            if (_itemPedido.TabelaPrecoID == 0)
            {
                return new TabelaPadrao();
            }

            return tabelas
                .FirstOrDefault(t => t.ID == _itemPedido.TabelaPrecoID);
        }

        /// <summary>
        /// Adds one row per grade with a positive quantity, then a total row. For example,
        /// Quantidades {A: 2, B: 0} produces a row for A only, followed by the total. A null
        /// dictionary is skipped by the ?. operator, but the total row is still added.
        /// </summary>
        private void ConfigurarAreaQuantidadeDeGrades()
        {
            LinearLayout quantidadesLayout = FindViewById<LinearLayout>(Resource.Id.layoutQuantidades);
            Dictionary<string, decimal> quantidadesGrade = _itemPedido.Quantidades;

            quantidadesGrade?
                .Where(q => q.Value > decimal.Zero)
                .ToList()
                .ForEach(quantidade =>
                {
                    LinearLayout itemQuantidadeView = LayoutInflater.Inflate(Resource.Layout.itens_quantidade_detalhe_item_pedido, null) as LinearLayout;

                    var txtGrade = itemQuantidadeView.FindViewById<TextView>(Resource.Id.nomeCorEQuantidade);
                    var txtQtde = itemQuantidadeView.FindViewById<TextView>(Resource.Id.quantidade);

                    // The dictionary key is wrapped in GradesKey so the row shows NomeExtenso
                    // rather than the raw key.
                    var gradeKey = new GradesKey(quantidade.Key);

                    txtGrade.Text = gradeKey.NomeExtenso();
                    txtQtde.Text = CamposDoItemDoPedido.Quantidade.Apresentar(quantidade.Value);

                    quantidadesLayout.AddView(itemQuantidadeView);
                });

            // The total comes from _itemPedido.Quantidade, not from summing the grade rows shown
            // above.
            AdicionandoQuantidadeTotal(quantidadesLayout, _itemPedido.Quantidade);
        }

        /// <summary>
        /// Builds the total row. The label is the label_quantidade resource, with the unit appended
        /// in parentheses when present: unit "UN" gives label + " (UN)". Both texts use primaryDark
        /// to set the row apart from the grade rows.
        /// </summary>
        private void AdicionandoQuantidadeTotal(LinearLayout quantidadeSpace, decimal quantidadeTotaolItens)
        {
            var itemQuantidadeView = (LayoutInflater.Inflate(Resource.Layout.itens_quantidade_detalhe_item_pedido, null) as LinearLayout);
            var txtGrade = itemQuantidadeView.FindViewById<TextView>(Resource.Id.nomeCorEQuantidade);
            var txtQtde = itemQuantidadeView.FindViewById<TextView>(Resource.Id.quantidade);

            var stringBuilder = new System.Text.StringBuilder();
            stringBuilder.Append(Resources.GetString(Resource.String.label_quantidade));

            if (!string.IsNullOrWhiteSpace(_itemPedido.ProdutoUnidade))
            {
                stringBuilder.Append(" (" + _itemPedido.ProdutoUnidade + ")");
            }

            txtGrade.Text = stringBuilder.ToString();
            txtGrade.SetTextColor(this.ObterCor(Resource.Color.primaryDark));
            txtQtde.Text = CamposDoItemDoPedido.Quantidade.Apresentar(quantidadeTotaolItens);
            txtQtde.SetTextColor(this.ObterCor(Resource.Color.primaryDark));

            quantidadeSpace.AddView(itemQuantidadeView);
        }

        /// <summary>
        /// Resolves the product image path asynchronously. A null path hides the image view;
        /// otherwise ImagemService loads the image into it. The profitability indicator is set up
        /// only after this lookup returns.
        /// </summary>
        private async Task CarregarImagens()
        {
            var imgProduto = FindViewById<ImageView>(Resource.Id.foto_produto_carrinho);
            var urlImagem = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(_produto.ID);
            if (urlImagem != null)
            {
                ImagemService.Make(this).Carregar(urlImagem).Em(imgProduto);
            }
            else
            {
                imgProduto.Visibility = ViewStates.Gone;
            }

            DeterminarRentabilidadeDoPedido();
        }

        /// <summary>
        /// Hides each optional section whose data is empty. It must run after ConfigurarTextViews
        /// because it reads _tributacoes.Text and hides _codigoProduto, which that method assigns.
        /// </summary>
        private void ControlarExibicao()
        {
            if (string.IsNullOrWhiteSpace(_itemPedido.ProdutoCodigo))
            {
                _codigoProduto.Visibility = ViewStates.Gone;
            }

            // The exchange-rate section is hidden when the product currency string equals "0".
            if (_itemPedido.ProdutoMoeda == "0")
            {
                var cotacao = FindViewById<LinearLayout>(Resource.Id.layout_cotacao);
                cotacao.Visibility = ViewStates.Gone;
            }

            // Recomputes the same seller discount/surcharge text written earlier; a blank result
            // hides the whole section.
            if (string.IsNullOrWhiteSpace(ApresentarDescontosEAcrescimosDoVendedorDoItem.Executar(_itemPedido)))
            {
                var layoutDescontosEAcrescimos = FindViewById<LinearLayout>(Resource.Id.layout_desconto_acrescimo_detalhe_item);
                layoutDescontosEAcrescimos.Visibility = ViewStates.Gone;
            }

            if (!_possuiAcessoAoSaldoFlex)
            {
                var layoutSaldoFlex = FindViewById<LinearLayout>(Resource.Id.lay_saldo_flex);
                layoutSaldoFlex.Visibility = ViewStates.Gone;
            }

            if (string.IsNullOrWhiteSpace(_tributacoes.Text))
            {
                FindViewById<LinearLayout>(Resource.Id.lay_tributacoes).Visibility = ViewStates.Gone;
            }

            if (string.IsNullOrWhiteSpace(_itemPedido.InformacoesAdicionais))
            {
                FindViewById<LinearLayout>(Resource.Id.lay_informacoes_adicionais).Visibility = ViewStates.Gone;
            }

            if (string.IsNullOrWhiteSpace(_produto.Observacao))
            {
                FindViewById<LinearLayout>(Resource.Id.lay_observacao).Visibility = ViewStates.Gone;
            }

            // The shared information block is hidden only when both the additional information and
            // the product observation are blank. Each one alone hides just its own layout above.
            if (string.IsNullOrWhiteSpace(_itemPedido.InformacoesAdicionais) && string.IsNullOrWhiteSpace(_produto.Observacao))
            {
                FindViewById<View>(Resource.Id.vw_informacoes_item_pedido).Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Binds the item's profitability image to a presenter and runs the item-level use case.
        /// The use case receives the company ID and the order's ConfiguracaoRentabilidadeID.
        /// </summary>
        private void DeterminarRentabilidadeDoPedido()
        {
            // Only the item tooltip is on, so the presenter shows this single item's indicator.
            var visibilidadePresenter = new VisibilidadeRentabilidadePresenter(FindViewById<ImageView>(Resource.Id.img_rentabilidade_item_pedido), mostrarTooltipPedido: false, mostrarTooltipItem: true);
            DeterminarRentabilidadeDoItemUsecaseFactory
                .Make(_empresaId, visibilidadePresenter)
                .Executar(_itemPedido, _pedido.ConfiguracaoRentabilidadeID);
        }

        /// <summary>
        /// The toolbar back arrow reports Android's Home ID and closes the activity. The base call
        /// still runs for every item.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                Finish();
            }

            return base.OnOptionsItemSelected(item);
        }
    }

    /// <summary>
    /// Warning dialog for an order value below a payment condition's minimum. It keeps the context,
    /// condition name and minimum value from the constructor until Exibir is called.
    /// </summary>
    public class DialogValorMinimoCondicaoPagamento
    {
        private readonly Context context;
        private readonly decimal valorMinimoCondicaoPagamento;
        private readonly string condicaoPagamento;

        public DialogValorMinimoCondicaoPagamento(Context context, string condicaoPagamento, decimal valorMinimoCondicaoPagamento)
        {
            this.context = context;
            this.valorMinimoCondicaoPagamento = valorMinimoCondicaoPagamento;
            this.condicaoPagamento = condicaoPagamento;
        }

        /// <summary>
        /// Inflates the dialog layout without a parent, wraps it in a CustomDialog, writes the
        /// message and wires the OK button to dismiss it. A new dialog is built on every call.
        /// </summary>
        public void Exibir()
        {
            View layoutView = ((LayoutInflater) context.GetSystemService(Context.LayoutInflaterService)).
                               Inflate(Resource.Layout.dialog_valor_pedido_abaixo_da_condicao_de_pagamento, null);

            var dialog = new CustomDialog(context, layoutView);

            layoutView.FindViewById<TextView>(Resource.Id.msg_dialog_valor_total_pedido_abaixo_do_valor_minimo_condicao_pagamento).Text = FormatarMensagemDialog();
                                                                                       
            layoutView.FindViewById<Button>(Resource.Id.btn_ok_dialog_valor_total_pedido_abaixo_do_valor_minimo_condicao_pagamento)
                .Click += delegate { dialog.Dismiss(); };

            dialog.Show();
        }

        /// <summary>
        /// Formats the minimum with 2 decimals and currency argument "0" inside a fixed Portuguese
        /// sentence. For example, condition "30 dias" and minimum 100 place "30 dias" at {0} and
        /// the formatted 100 at {1}.
        /// </summary>
        private string FormatarMensagemDialog()
        {
            var valorMinimoFormatado = Core.Infraestrutura.Utils.Formatacao.Monetario(valorMinimoCondicaoPagamento, 2, "0");
            return string.Format("Não é possível realizar esta operação porque o valor mínimo do pedido para a condição de pagamento {0} é {1}", condicaoPagamento, valorMinimoFormatado);
        }
    }

    /// <summary>
    /// RecyclerView adapter over order status-history entries. It stores the caller's list
    /// reference as given, so ItemCount and binding follow that list's current contents.
    /// </summary>
    public class HistoricoPedidoRecyclerViewAdapter : RecyclerView.Adapter
    {
        private readonly List<IHistoricoStatusPedido> _listaHistoricoPedido;
        private readonly Context _context;

        public HistoricoPedidoRecyclerViewAdapter(Context context, List<IHistoricoStatusPedido> listaHistoricoPedido)
        {
            _context = context;
            _listaHistoricoPedido = listaHistoricoPedido;
        }

        public override int ItemCount => _listaHistoricoPedido.Count;

        /// <summary>
        /// The holder is cast to HistoricoPedidoViewHolder, the only type OnCreateViewHolder
        /// returns. The note's visibility is set in both branches because recycled holders keep the
        /// visibility of the entry they showed before.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var view = holder as HistoricoPedidoViewHolder;
            var historicoPedido = _listaHistoricoPedido.ElementAt(position);
            view.TextViewHistoricoStatus.Text = historicoPedido.StatusCustomNome;
            // ToShortDateString formats the date with the current culture's short date pattern.
            view.TextViewHistoricoDataUltimaAlteracao.Text = historicoPedido.DataCriacao.ToShortDateString();

            if (!string.IsNullOrWhiteSpace(historicoPedido.Anotacao))
            {
                view.TextViewHistoricoAnotacao.Text = historicoPedido.Anotacao;
                view.TextViewHistoricoAnotacao.Visibility = ViewStates.Visible;
            }
            else
            {
                view.TextViewHistoricoAnotacao.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Inflates with the parent so the row gets its layout params, but with attachToRoot false
        /// because RecyclerView attaches rows itself.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(_context).
                Inflate(Resource.Layout.historico_pedido, parent, false);
            return new HistoricoPedidoViewHolder(view);
        }
    }

    /// <summary>
    /// Looks up the three text views once per row view, so OnBindViewHolder reuses them instead of
    /// calling FindViewById on every bind.
    /// </summary>
    public class HistoricoPedidoViewHolder : RecyclerView.ViewHolder
    {
        public TextView TextViewHistoricoStatus;
        public TextView TextViewHistoricoDataUltimaAlteracao;
        public TextView TextViewHistoricoAnotacao;

        public HistoricoPedidoViewHolder(View itemView) : base(itemView)
        {
            TextViewHistoricoStatus = itemView.FindViewById<TextView>(Resource.Id.txt_historico_pedido_status);
            TextViewHistoricoDataUltimaAlteracao = itemView.FindViewById<TextView>(Resource.Id.txt_historico_pedido_data);
            TextViewHistoricoAnotacao = itemView.FindViewById<TextView>(Resource.Id.txt_historico_pedido_observacao);
        }
    }
}
