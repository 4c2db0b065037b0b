/*
 * Shows an order summary in a RecyclerView: position 0 is a header panel with order totals, and
 * each later position is one row for a simple item or for a whole grade group.
 * ObterItensParaListaDeItens rebuilds the row list from the current order model on every call, and
 * ItemCount, binding and item clicks all index that same list shifted by one for the header. Item
 * rows of grade version 3 also draw up to five inflated sub-rows and can open a separate activity
 * with the full group. AtualizarDadosDoAdapter swaps the order model, while
 * VerificarProdutosBloqueadosPorEstoqueZerado supplies the zero-stock map and rebinds everything.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Pedidos.EdicaoPedidoViews;
using App.Droid.Pedidos.GradeV3.ItensDeGradeAdicionados;
using App.Droid.Presenters;
using App.Droid.SaldoFlex.Usecases;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core.CasasDecimais;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Rentabilidade;
using Core.Produtos.Imagens;
using Core.SaldoFlex;
using Core.SaldoFlex.UI.Usecases;
using Core.SaldoFlex.Usecases;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using static Core.CasasDecimais.CamposDoItemDoPedido;
using static Core.Pedidos.DescontoMedioPresenter;
using static App.Droid.Utils.Extensions.RentabilidadeEnumExtension;
using static App.Droid.Utils.ViewExtension;

namespace App.Droid.Pedidos
{
    /// <summary>
    /// Row layout is header at position 0, then one row per entry of ObterItensParaListaDeItens at
    /// positions 1 to n.
    /// </summary>
    public class ResumoItensPedidoRecyclerViewAdapter : RecyclerView.Adapter
    {
        /// <summary>
        /// Values are used as the integer view types, so InformacoesGerais is 0 and ResumoItem is
        /// 1.
        /// </summary>
        private enum EnumItemViewType
        {
            InformacoesGerais,
            ResumoItem
        }

        /// <summary>
        /// Remembers the "see more" click handler currently attached to each item holder, so a
        /// rebind can detach it before attaching a new one.
        /// </summary>
        private readonly Dictionary<ResumoItensPedidoViewHolder, EventHandler> _eventosBotaoVermais = new Dictionary<ResumoItensPedidoViewHolder, EventHandler>();
        private readonly Context _context;
        private readonly int? _pedidoConfiguracaoRentabilidadeId;
        private readonly Action<ItemPedido> _actionItemClicado;
        /// <summary>
        /// Product id mapped to stock quantity for products blocked by zero stock; null until
        /// VerificarProdutosBloqueadosPorEstoqueZerado is called, and stock texts are only filled
        /// once it is set.
        /// </summary>
        private Dictionary<int, float> _produtosBloqueadosPorEstoqueZerado;
        /// <summary>
        /// Overwritten on every item bind, so it only ever holds the presenter from the most recent
        /// call.
        /// </summary>
        private VisibilidadeRentabilidadePresenter _visibilidadeRentabilidadePresenter;
        private DeterminarRentabilidadeDoItemUsecase _determinarRentabilidadeDoItemUsecase;
        private readonly bool _exibirEstoque;
        private readonly bool _possuiAcessoAoSaldoFlex;
        private LayoutInflater _layoutInflater;
        private Core.Pedidos.Modelo.ModeloPedido _modeloPedido;
        /// <summary>
        /// Cap on grade sub-rows drawn inline in one row; with more, the "see more" button is shown
        /// instead of extra rows.
        /// </summary>
        private const int QuantidadeMaximaDeItensDeGrade = 5;

        /// <summary>
        /// A null action is allowed: item rows then get no click handler and their action icon is
        /// hidden.
        /// </summary>
        public ResumoItensPedidoRecyclerViewAdapter(
            Context context,
            int? pedidoConfiguracaoRentabilidadeId,
            Action<ItemPedido> action,
            Core.Pedidos.Modelo.ModeloPedido modeloPedido,
            LayoutInflater layoutInflater,
            bool exibirEstoque = true,
            bool possuiAcessoAoSaldoFlex = false
        )
        {
            _context = context;
            _pedidoConfiguracaoRentabilidadeId = pedidoConfiguracaoRentabilidadeId;
            _actionItemClicado = action;
            _exibirEstoque = exibirEstoque;
            _possuiAcessoAoSaldoFlex = possuiAcessoAoSaldoFlex;
            _modeloPedido = modeloPedido;
            _layoutInflater = layoutInflater;
        }

        /// <summary>
        /// Checked only when the header holder is created, so handlers subscribed after that are
        /// not attached to the existing header.
        /// </summary>
        public event EventHandler DescontosEmLoteClicado;

        /// <summary>
        /// Raised with the adapter as sender whenever the header's flex balance area reports a
        /// click.
        /// </summary>
        public event EventHandler SaldoFlexClicado;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The view type comes from GetItemViewType, so position 0 always takes the header
            // branch.
            switch (holder.ItemViewType)
            {
                case (int)EnumItemViewType.InformacoesGerais:

                    var informacoesGeraisViewHolder = (InformacoesGeraisViewHolder)holder;
                    ConfigurarPainelDeInformacoesGerais(informacoesGeraisViewHolder);
                    break;

                case (int)EnumItemViewType.ResumoItem:

                    var viewHolder = (ResumoItensPedidoViewHolder)holder;
                    ConfigurarViewHolderItem(viewHolder, position);
                    break;
            }
        }

        /// <summary>
        /// Weight and price-per-kilo panels are reset to Gone here because ConfigurarPesoBrutoTotal
        /// only ever makes them visible; without the reset a recycled header would keep showing
        /// stale weight data.
        /// </summary>
        private void ConfigurarPainelDeInformacoesGerais(InformacoesGeraisViewHolder informacoesGeraisViewHolder)
        {
            // An order with no items hides the whole header panel and skips every other field.
            if (!_modeloPedido.Itens.Any())
            {
                OcultarPainelDeInformacoesGerais(informacoesGeraisViewHolder);
                return;
            }

            informacoesGeraisViewHolder.PainelInformacoes.Visibility = ViewStates.Visible;
            informacoesGeraisViewHolder.PainelPesoBruto.Visibility = ViewStates.Gone;
            informacoesGeraisViewHolder.PainelPrecoMedioPorQuilo.Visibility = ViewStates.Gone;

            // The word is plural only when the amount is above one, so 1 or 0.5 gives "item" and
            // 1.5 gives "itens".
            informacoesGeraisViewHolder.TotalPedidoQuantidade.Text = $"{_modeloPedido.QuantidadeTotalFormatada} {(_modeloPedido.QuantidadeTotal > decimal.One ? "itens" : "item")}";
            informacoesGeraisViewHolder.QuantidadeDeItens.Text = $"{_modeloPedido.QuantidadeDeItensFormatada} {(_modeloPedido.QuantidadeDeItens > decimal.One ? "itens" : "item")}";
            informacoesGeraisViewHolder.TotalEmProdutos.Text = _modeloPedido.TotalEmProdutosFormatado;

            ConfigurarImpostos(informacoesGeraisViewHolder, _modeloPedido.TotalDeImpostos);
            ConfigurarFrete(informacoesGeraisViewHolder, _modeloPedido.ValorFrete);
            ConfigurarPesoBrutoTotal(informacoesGeraisViewHolder, _modeloPedido.PesoBrutoTotal, _modeloPedido.PesoBrutoTotalFormatado, _modeloPedido.PrecoMedioPorTotalDeQuiloFormatado);
            ConfigurarDescontoMedioDoPedido(informacoesGeraisViewHolder, _modeloPedido.DescontoMedioDoPedido);
            ConfigurarSaldoFlex(informacoesGeraisViewHolder, _modeloPedido.TotalSaldoFlex);
            // The warning card shows only when the zero-stock map exists and has at least one
            // entry; a null map counts as empty.
            informacoesGeraisViewHolder.InfoMessageCard.ExibirView(_produtosBloqueadosPorEstoqueZerado?.Any() ?? false);
        }

        private void ConfigurarImpostos(InformacoesGeraisViewHolder informacoesGeraisViewHolder, decimal valorDeImpostos)
        {
            // A tax total of exactly zero hides the tax panel. A non-zero value shows it again.
            if (valorDeImpostos == decimal.Zero)
            {
                informacoesGeraisViewHolder.PainelTotalEmImpostos.Visibility = ViewStates.Gone;
                return;
            }

            informacoesGeraisViewHolder.PainelTotalEmImpostos.Visibility = ViewStates.Visible;
            // Formatted with the currency rules of the order total field.
            informacoesGeraisViewHolder.TotalEmImpostos.Text = Core.CasasDecimais.CamposDoPedido.TotalDoPedido.ApresentarComMoeda(valorDeImpostos);
        }

        /// <summary>
        /// Only a missing freight value hides the panel; a freight of zero still shows as a
        /// currency amount.
        /// </summary>
        private void ConfigurarFrete(InformacoesGeraisViewHolder informacoesGeraisViewHolder, decimal? valorFrete)
        {
            if (!valorFrete.HasValue)
            {
                informacoesGeraisViewHolder.PainelValorDoFrete.Visibility = ViewStates.Gone;
                return;
            }

            informacoesGeraisViewHolder.PainelValorDoFrete.Visibility = ViewStates.Visible;
            informacoesGeraisViewHolder.ValorDoFrete.Text = Core.CasasDecimais.CamposDoPedido.ValorFrete.ApresentarComMoeda(valorFrete);
        }

        private static void OcultarPainelDeInformacoesGerais(InformacoesGeraisViewHolder informacoesGeraisViewHolder)
        {
            informacoesGeraisViewHolder.PainelInformacoes.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Returns without touching the views when the weight is null or zero, leaving both panels
        /// hidden as the caller set them.
        /// </summary>
        private void ConfigurarPesoBrutoTotal(
            InformacoesGeraisViewHolder informacoesGeraisViewHolder,
            decimal? pesoBrutoTotal,
            string pesoBrutoTotalFormatado,
            string precoMedioPorQuilo
        )
        {
            if (pesoBrutoTotal is null or 0)
                return;

            informacoesGeraisViewHolder.PainelPesoBruto.Visibility = ViewStates.Visible;
            informacoesGeraisViewHolder.PainelPrecoMedioPorQuilo.Visibility = ViewStates.Visible;
            informacoesGeraisViewHolder.PesoBrutoTotal.Text = pesoBrutoTotalFormatado;
            informacoesGeraisViewHolder.PrecoMedioPorQuilo.Text = precoMedioPorQuilo;
        }

        /// <summary>
        /// The displayed amount goes through ObterValorAbsolutoDoDesconto, so its sign is not shown
        /// in the number; the label text is derived from the signed value instead.
        /// </summary>
        private void ConfigurarDescontoMedioDoPedido(InformacoesGeraisViewHolder informacoesGeraisViewHolder, decimal descontoMedio)
        {
            if (descontoMedio == decimal.Zero)
            {
                OcultarDescontoMedioDoPedido(informacoesGeraisViewHolder);
                return;
            }

            ExibirDescontoMedioDoPedido(informacoesGeraisViewHolder);
            informacoesGeraisViewHolder.DescontoOuAcrescimoMedioLabel.Text = ObterTextoDeApresentacaoDoDescontoMedio(descontoMedio);
            informacoesGeraisViewHolder.DescontoMedio.Text = CamposDoItemDoPedido.DescontoDoVendedor.ApresentarComSimbolo(ObterValorAbsolutoDoDesconto(descontoMedio));
        }

        /// <summary>
        /// Text, label and indicator tint all come from the same balance value; these fields are
        /// filled even when the panel was hidden at creation.
        /// </summary>
        private void ConfigurarSaldoFlex(InformacoesGeraisViewHolder informacoesGeraisViewHolder, decimal saldoFlex)
        {
            informacoesGeraisViewHolder.SaldoFlex.Text = ObterSaldoFlexFormatadoUseCase.Executar(saldoFlex);
            informacoesGeraisViewHolder.SaldoFlexLabel.Text = ObterLabelDoSaldoFlexNoResumoDoPedidoUseCase.Executar(saldoFlex);
            informacoesGeraisViewHolder.SaldoFlexIndicador.SupportImageTintList = ObterCorDoSaldoFlexUseCase.ObterColorStateList(_context, saldoFlex);
        }

        private void OcultarDescontoMedioDoPedido(InformacoesGeraisViewHolder informacoesGeraisViewHolder)
        {
            informacoesGeraisViewHolder.PainelDescontoMedio.Visibility = ViewStates.Gone;
        }

        private void ExibirDescontoMedioDoPedido(InformacoesGeraisViewHolder informacoesGeraisViewHolder)
        {
            informacoesGeraisViewHolder.PainelDescontoMedio.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Binds one item row; the list is rebuilt on each bind so it reflects the current model.
        /// </summary>
        private void ConfigurarViewHolderItem(ResumoItensPedidoViewHolder viewHolder, int position)
        {
            // Shifted by one for the header, so position 3 reads index 2.
            var item = ObterItensParaListaDeItens()[position - 1];

            // Made visible first because ConfigurarExibicaoDoEstoqueDoProduto returns without
            // changing visibility when no zero-stock map is set.
            viewHolder.PainelEstoque.Visibility = ViewStates.Visible;
            viewHolder.NomeItemPedido.Text = item.ProdutoAgregadorNome ?? item.ProdutoDescricao;
            viewHolder.ValorTotalItemPedido.Text = _modeloPedido.PrecoLiquidoMedioFormatadoComMoedaDoItem(item);
            viewHolder.QuantidadeItemPedido.Text = _modeloPedido.QuantidadeComDescricaoDoItem(item);

            ConfigurarExibicaoDoEstoqueDoProduto(viewHolder, item.ProdutoId);
            // Stores the list index rather than the position; ClickDoItem reads it back to find
            // the tapped item.
            viewHolder.ItemView.Tag = position - 1;
            ConfigurarIconeDeAcaoDeCliqueNoItemDoPedido(viewHolder);
            ConfigurarLayoutSaldoFlex(viewHolder, _modeloPedido.SaldoFlexDoItem(item), item);
            ConfigurarRentabilidade(viewHolder, item);
            ConfigurarImagem(viewHolder, item);

            // Holders are recycled, so sub-rows added by a previous binding must be cleared before
            // new ones are added.
            viewHolder.PainelListaGrades.RemoveAllViews();

            viewHolder.TvSubotal.Text = _modeloPedido.SubtotalDoItemComMoeda(item);

            // A grade version 3 row stands for its whole group and lists the group's items beneath
            // it.
            if (item.Quantidade.VersaoGrade == VersaoGrade.GradeV3)
            {
                var itensDeGradeCount = _modeloPedido.ItensDeGrade(item.GrupoGrade).Count;
                // With 8 items in the group this draws 5 and shows the button; with 3 it draws 3
                // and hides it.
                var quantidadeDeItensVisiveis = Math.Min(itensDeGradeCount, QuantidadeMaximaDeItensDeGrade);

                viewHolder.PainelListaGrades.Visibility = ViewStates.Visible;

                if (DeveExibirBotaoVerMaisDosItensDeGrade(itensDeGradeCount, quantidadeDeItensVisiveis))
                {
                    viewHolder.BotaoPainelGradeVerMais.Visibility = ViewStates.Visible;
                    ConfigurarEventoBotaoVerMais(viewHolder, position, item);
                }
                else
                {
                    viewHolder.BotaoPainelGradeVerMais.Visibility = ViewStates.Gone;
                }

                for (int i = 0; i < quantidadeDeItensVisiveis; i++)
                {
                    var itemGrade = _modeloPedido.ItensDeGrade(item.GrupoGrade)[i];
                    var itemGradeView = CriarItemGradeV3(itemGrade, viewHolder.PainelListaGrades);
                    viewHolder.PainelListaGrades.AddView(itemGradeView);
                }

                // The single price and quantity are replaced by the group's total quantity block;
                // the else branch restores them because a recycled holder may come from a grade
                // row.
                viewHolder.ValorTotalItemPedido.Visibility = ViewStates.Gone;
                viewHolder.QuantidadeItemPedido.Visibility = ViewStates.Gone;
                viewHolder.ClQuantidadeTotal.Visibility = ViewStates.Visible;
                viewHolder.VwResumoDivider.Visibility = ViewStates.Gone;
                viewHolder.TvQuantidadeTotal.Text = _modeloPedido.QuantidadeFormatadaDoItem(item);
                // The subtotal rentability icon is shown only for products without specific
                // prices; sub-rows of products with specific prices show their own icon instead.
                viewHolder.IvRentabilidadeSubtotal.ExibirView(item.Produto.PrecosEspecificos is false);
            }
            else
            {
                viewHolder.PainelListaGrades.Visibility = ViewStates.Gone;
                viewHolder.ClQuantidadeTotal.Visibility = ViewStates.Gone;
                viewHolder.ValorTotalItemPedido.Visibility = ViewStates.Visible;
                viewHolder.QuantidadeItemPedido.Visibility = ViewStates.Visible;
                viewHolder.VwResumoDivider.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Creates a new presenter per bind, points it at the row's subtotal icon, then asks it to
        /// show the item's rentability.
        /// </summary>
        private void ConfigurarRentabilidade(ResumoItensPedidoViewHolder viewHolder, Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido modeloItemPedido)
        {
            _visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePresenter(null);
            _visibilidadeRentabilidadePresenter.AtualizarIcone(viewHolder.IvRentabilidadeSubtotal);
            _visibilidadeRentabilidadePresenter.MostrarRentabilidade(modeloItemPedido.Rentabilidade);
        }

        private static void ConfigurarImagem(ResumoItensPedidoViewHolder viewHolder, Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido item)
        {
            // Grade rows look up the image by the aggregator product id, falling back to 0 when it
            // is null; other rows use the item's own product id.
            var imagemPath = ObterCaminhoDaImagemDoProduto.ExecutarOtimizado(item.VersaoGrade == VersaoGrade.GradeV3 ? item.Produto.ProdutoAgregadorId.GetValueOrDefault() : item.ProdutoId);

            if (!string.IsNullOrWhiteSpace(imagemPath))
            {
                ImagemService
                    .Make(viewHolder.ItemView.Context)
                    .Carregar(imagemPath)
                    .Em(viewHolder.IvProduto);

                return;
            }

            // An empty or whitespace path shows the not-found placeholder instead of leaving a
            // recycled image in place.
            viewHolder.IvProduto.SetImageResource(Resource.Drawable.ic_picture_not_found);
        }

        /// <summary>
        /// Builds the display list from items with a blank group plus one representative per group,
        /// sorted by Ordem; its length equals ItemSimplesCount plus ItemDeGradeCount, which
        /// ItemCount relies on.
        /// </summary>
        private List<Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido> ObterItensParaListaDeItens()
        {
            // A null, empty or whitespace group marks an item as simple.
            var itensSimples = _modeloPedido.Itens.Where(item => string.IsNullOrWhiteSpace(item.GrupoGrade));

            var itensDeGrade = _modeloPedido.Itens
                .Where(item => !string.IsNullOrWhiteSpace(item.GrupoGrade))
                .GroupBy(item => item.GrupoGrade)
                .Select(grupo => grupo.First());

            var todosOsItens = itensSimples
                .Concat(itensDeGrade)
                .OrderBy(item => item.Ordem)
                .ToList();

            return todosOsItens;
        }

        /// <summary>
        /// Handlers are kept per view holder so that rebinding a holder first detaches the
        /// handler added to it earlier. Without this, one tap would open the activity
        /// several times.
        /// </summary>
        private void ConfigurarEventoBotaoVerMais(
            ResumoItensPedidoViewHolder viewHolder,
            int position,
            Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido modeloItemPedido
        )
        {
            if (_eventosBotaoVermais.TryGetValue(viewHolder, out var eventoAnterior))
                viewHolder.BotaoPainelGradeVerMais.Click -= eventoAnterior;

            // The handler captures the representative item but reads _modeloPedido when tapped, so
            // it uses the model current at tap time; data reaches the activity through its static
            // properties, set before StartActivity.
            _eventosBotaoVermais[viewHolder] = (object _, EventArgs _) =>
            {
                var intent = new Intent(_context, typeof(GradeV3.ItensDeGradeAdicionados.ItensDeGradeAdicionadosActivity));

                ItensDeGradeAdicionadosActivity.ModeloItemPedidoAgregador = modeloItemPedido;
                ItensDeGradeAdicionadosActivity.ModeloItensPedido = _modeloPedido.ItensDeGrade(modeloItemPedido.GrupoGrade).ToList();

                _context.StartActivity(intent);
            };

            viewHolder.BotaoPainelGradeVerMais.Click += _eventosBotaoVermais[viewHolder];
        }

        /// <summary>
        /// True only when the group holds more items than are drawn, such as 6 against 5.
        /// </summary>
        private static bool DeveExibirBotaoVerMaisDosItensDeGrade(int quantidadeTotal, int quantidadeDeItensVisiveis)
        {
            return quantidadeTotal > quantidadeDeItensVisiveis;
        }

        /// <summary>
        /// Inflated without attaching to the panel, since the caller adds the view itself after
        /// filling it.
        /// </summary>
        private View CriarItemGradeV3(Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido modeloItemPedido, LinearLayout view)
        {
            var itemView = _layoutInflater.Inflate(Resource.Layout.item_resumo_pedido_grade_v3, view, false);
            itemView.FindViewById<TextView>(Resource.Id.nomeItemPedido).Text = modeloItemPedido.ProdutoNome;
            itemView.FindViewById<TextView>(Resource.Id.valorTotalItemPedido).Text = modeloItemPedido.PrecoLiquidoFormatadoComMoeda;
            itemView.FindViewById<TextView>(Resource.Id.quantidadeItemPedido).Text = modeloItemPedido.QuantidadeFormatada;

            // The icon is only set and shown for products with specific prices; otherwise the
            // layout's default visibility is kept.
            if (modeloItemPedido.Produto.PrecosEspecificos)
            {
                var iconeRentabilidade = itemView.FindViewById<ImageView>(Resource.Id.ivRentabilidade);
                var resourceId = modeloItemPedido.Rentabilidade.ObterIconeRentabilidade();
                iconeRentabilidade.SetImageResource(resourceId);
                iconeRentabilidade.Visibility = ViewStates.Visible;
            }

            AtualizarViewEstoque(modeloItemPedido, itemView);

            return itemView;
        }

        /// <summary>
        /// Stock line of a grade sub-row: hidden when no map is set or the product is not in it,
        /// "Sem estoque" for a quantity of zero or less, otherwise the formatted quantity.
        /// </summary>
        private void AtualizarViewEstoque(Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido modeloItemPedido, View itemGradeView)
        {
            var painelEstoqueView = itemGradeView.FindViewById<LinearLayout>(Resource.Id.painelEstoque);

            if (_produtosBloqueadosPorEstoqueZerado is null)
            {
                painelEstoqueView.ExibirView(false);
                return;
            }

            var existeProdutoBloqueado = _produtosBloqueadosPorEstoqueZerado.TryGetValue(modeloItemPedido.ProdutoId, out var quantidadeEstoque);

            if (!existeProdutoBloqueado)
            {
                painelEstoqueView.ExibirView(false);
                return;
            }

            var estoqueLabelView = itemGradeView.FindViewById<TextView>(Resource.Id.estoqueLabel);
            var estoqueQtdView = itemGradeView.FindViewById<TextView>(Resource.Id.estoqueQuantidade);
            painelEstoqueView.ExibirView(true);

            if (quantidadeEstoque <= 0)
            {
                estoqueLabelView.Text = "Sem estoque";
                estoqueQtdView.Text = string.Empty;
                return;
            }

            estoqueLabelView.Text = "Estoque: ";
            // The float from the map is cast to decimal for the quantity field's formatting, so
            // 12.5 shows using that field's decimal rules.
            estoqueQtdView.Text = CamposDoItemDoPedido.Quantidade.Apresentar((decimal)quantidadeEstoque);
        }

        /// <summary>
        /// Without flex balance access nothing is set, since the layout was already hidden when the
        /// holder was created.
        /// </summary>
        private void ConfigurarLayoutSaldoFlex(ResumoItensPedidoViewHolder viewHolder, decimal saldoFlexDoItem, Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido modeloItemPedido)
        {
            if (_possuiAcessoAoSaldoFlex is false)
                return;

            viewHolder.IndicadorSaldoFlex.SupportImageTintList = ObterCorDoSaldoFlexUseCase.ObterColorStateList(viewHolder.ItemView.Context, saldoFlexDoItem);
            // With an item, the model's own per-item formatting is used; only a null item falls
            // back to formatting the raw balance.
            viewHolder.ValorSaldoFlex.Text = modeloItemPedido != null ? _modeloPedido.SaldoFlexFormatadoDoItem(modeloItemPedido) : ObterSaldoFlexFormatadoUseCase.Executar(saldoFlexDoItem);
        }

        private void ConfigurarIconeDeAcaoDeCliqueNoItemDoPedido(ResumoItensPedidoViewHolder viewHolder)
        {
            if (_actionItemClicado is null)
            {
                OcultarIconeDeAcaoDoClique(viewHolder);
                return;
            }

            // Removing first keeps exactly one subscription per holder across rebinds; removing a
            // handler that was never added does nothing.
            viewHolder.ItemView.Click -= ClickDoItem;
            viewHolder.ItemView.Click += ClickDoItem;
        }

        private void OcultarIconeDeAcaoDoClique(ResumoItensPedidoViewHolder viewHolder)
        {
            viewHolder.IconeAcaoItemPedido.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Stock line of a main row: hidden when stock display is off, left as the caller set it
        /// when no map exists, and hidden when the product is not blocked.
        /// </summary>
        private void ConfigurarExibicaoDoEstoqueDoProduto(ResumoItensPedidoViewHolder viewHolder, int produtoId)
        {
            if (_exibirEstoque is false)
            {
                OcultarLayoutDoEstoque(viewHolder);
                return;
            }

            if (NaoExisteProdutosBloqueadosPorEstoqueZerado())
                return;

            var estoqueLabelView = viewHolder.PainelEstoque.FindViewById<TextView>(Resource.Id.estoqueLabel);
            var estoqueQtdView = viewHolder.PainelEstoque.FindViewById<TextView>(Resource.Id.estoqueQuantidade);

            if (ItemDoPedidoNaoEstaComEstoqueZerado(produtoId))
            {
                viewHolder.PainelEstoque.Visibility = ViewStates.Gone;
                // The quantity text is hidden as well, and made visible again below, because
                // recycled holders may carry either state.
                estoqueQtdView.Visibility = ViewStates.Gone;
                return;
            }

            // The key was already checked above, so this lookup finds a value here.
            _produtosBloqueadosPorEstoqueZerado.TryGetValue(produtoId, out var quantidadeEstoque);
            estoqueQtdView.Visibility = ViewStates.Visible;

            // A stored quantity of zero or below shows "Sem estoque" with an empty quantity text.
            if (quantidadeEstoque <= 0)
            {
                estoqueLabelView.Text = "Sem estoque";
                estoqueQtdView.Text = string.Empty;
                return;
            }

            estoqueLabelView.Text = "Estoque: ";
            estoqueQtdView.Text = CamposDoItemDoPedido.Quantidade.Apresentar((decimal)quantidadeEstoque);
        }

        private void OcultarLayoutDoEstoque(ResumoItensPedidoViewHolder viewHolder)
        {
            viewHolder.PainelEstoque.Visibility = ViewStates.Gone;
        }

        private bool ItemDoPedidoNaoEstaComEstoqueZerado(int produtoId)
        {
            // Assumes the map is not null; the caller checks that first.
            return !_produtosBloqueadosPorEstoqueZerado.ContainsKey(produtoId);
        }

        private bool NaoExisteProdutosBloqueadosPorEstoqueZerado()
        {
            return _produtosBloqueadosPorEstoqueZerado == null;
        }

        /// <summary>
        /// Uses the index stored in the view's Tag to pick the item from a freshly built list, then
        /// converts the summary model into an ItemPedido with the order's company id before passing
        /// it to the action.
        /// </summary>
        void ClickDoItem(object sender, EventArgs e)
        {
            var itemPedido = ObterItensParaListaDeItens().ElementAt((int)((View)sender).Tag);

            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();
            ItemPedido item = itemPedido.ConverterDoModeloParaItemPedido(_modeloPedido.EmpresaId, obterUrlDaImagemDoProduto);

            _actionItemClicado.Invoke(item);
        }

        /// <summary>
        /// Holder-level wiring that does not depend on the bound data, such as batch discount and
        /// flex panel visibility, is done once here rather than on every bind.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder retorno = null;
            var inflater = LayoutInflater.From(parent.Context);

            switch (viewType)
            {
                case (int)EnumItemViewType.InformacoesGerais:

                    var informacoesGeraisViewHolder = new InformacoesGeraisViewHolder(inflater.Inflate(Resource.Layout.item_resumo_pedido_informacoes_gerais, parent, false));
                    AtribuirAcoesDeDescontoEmLote(informacoesGeraisViewHolder);
                    informacoesGeraisViewHolder.PainelSaldoFlex.Visibility = _possuiAcessoAoSaldoFlex ? ViewStates.Visible : ViewStates.Gone;
                    // Re-raises the header's click as the adapter's own event, with the adapter as
                    // sender.
                    informacoesGeraisViewHolder.SaldoFlexClicado += (_, _) => SaldoFlexClicado?.Invoke(this, EventArgs.Empty);
                    retorno = informacoesGeraisViewHolder;
                    break;

                case (int)EnumItemViewType.ResumoItem:

                    var resumoItensPedidoViewHolder = new ResumoItensPedidoViewHolder(inflater.Inflate(Resource.Layout.item_resumo_pedido, parent, false));
                    resumoItensPedidoViewHolder.LayoutSaldoFlex.Visibility = _possuiAcessoAoSaldoFlex ? ViewStates.Visible : ViewStates.Gone;
                    retorno = resumoItensPedidoViewHolder;
                    break;
            }

            return retorno;
        }

        /// <summary>
        /// With no subscribers at creation the button is hidden; otherwise the current delegate is
        /// attached and DescontosView, which must already be assigned then, manages the button.
        /// </summary>
        private void AtribuirAcoesDeDescontoEmLote(InformacoesGeraisViewHolder informacoesGeraisViewHolder)
        {
            if (DescontosEmLoteClicado == null)
            {
                OcultarBotaoDescontoEmLote(informacoesGeraisViewHolder);
                return;
            }

            // Adds the delegate as it is at this moment, so later subscribers to the adapter event
            // are not included.
            informacoesGeraisViewHolder.DescontosEmLoteClicado += DescontosEmLoteClicado;
            DescontosView.GerenciarViewExtraDeDescontoEAcrescimo(informacoesGeraisViewHolder.BotaoDescontosEmLote);
        }

        private void OcultarBotaoDescontoEmLote(InformacoesGeraisViewHolder informacoesGeraisViewHolder)
        {
            informacoesGeraisViewHolder.BotaoDescontosEmLote.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Only position 0 is the header; every other position is an item row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            return position == 0
                ? (int)EnumItemViewType.InformacoesGerais
                : (int)EnumItemViewType.ResumoItem;
        }

        /// <summary>
        /// Counts distinct non-blank groups, one row per group whatever its size.
        /// </summary>
        private int ItemDeGradeCount => _modeloPedido.Itens.Where(item => !string.IsNullOrWhiteSpace(item.GrupoGrade)).GroupBy(item => item.GrupoGrade).Count();

        private int ItemSimplesCount => _modeloPedido.Itens.Count(item => string.IsNullOrWhiteSpace(item.GrupoGrade));

        /// <summary>
        /// The extra 1 is the header, so an order with no items still has one row, which then hides
        /// its panel.
        /// </summary>
        public override int ItemCount => ItemDeGradeCount + ItemSimplesCount + 1;

        public DescontosView DescontosView { get; set; }

        /// <summary>
        /// Replaces the model read by every count and bind, without calling any Notify method
        /// itself.
        /// </summary>
        public void AtualizarDadosDoAdapter(Core.Pedidos.Modelo.ModeloPedido modeloPedido)
        {
            _modeloPedido = modeloPedido;
        }

        /// <summary>
        /// Storing the map and rebinding every row lets both the header warning card and the stock
        /// lines pick it up.
        /// </summary>
        public void VerificarProdutosBloqueadosPorEstoqueZerado(Dictionary<int, float> produtosBloqueadosPorEstoqueZerado)
        {
            _produtosBloqueadosPorEstoqueZerado = produtosBloqueadosPorEstoqueZerado;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Builds the rentability use case for the logged-in company with a new presenter, points
        /// the presenter at the given icon, then runs the use case with the order's rentability
        /// configuration id.
        /// </summary>
        private void DeterminarRentabilidadeDoItem(ImageView iconeRentabilidade, ItemPedido itemPedido)
        {
            _visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePresenter(null);

            var empresaLogadaId = Core.Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID;
            _determinarRentabilidadeDoItemUsecase = DeterminarRentabilidadeDoItemUsecaseFactory.Make(empresaLogadaId, _visibilidadeRentabilidadePresenter);

            _visibilidadeRentabilidadePresenter.AtualizarIcone(iconeRentabilidade);
            _determinarRentabilidadeDoItemUsecase.Executar(itemPedido, _pedidoConfiguracaoRentabilidadeId);
        }
    }
}
