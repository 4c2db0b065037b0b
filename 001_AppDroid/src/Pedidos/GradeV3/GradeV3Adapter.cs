/*
 * Feeds a RecyclerView whose list has four regions: rows for each variation group, a header row,
 * one row per product, and a footer row. When there are no products, an empty-state row takes the
 * footer's place. GetItemViewType maps each position to a region from the counts of variation
 * items and products, OnCreateViewHolder inflates the matching layout, and the payload overload of
 * OnBindViewHolder fills it in. AtualizarItens swaps in new lists and sends range notifications,
 * using a payload so variation rows refresh only their checkboxes. Binding a product that has no
 * order item yet first creates that item on the order with zero quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.ViewModels;
using DevLogGateway = Core.Infraestrutura.Utils.DevLogGateway;

namespace App.Droid.Pedidos.GradeV3
{
    /// <summary>
    /// With 3 variation items and 2 products, ItemCount is 6. Positions 0 and 1 are variation rows,
    /// 2 is the header built from the third variation item, 3 and 4 are products at indices 0 and
    /// 1, and 5 is the footer. With no products, ItemCount is 4 and position 3 becomes the empty
    /// state.
    /// </summary>
    public class GradeV3Adapter : RecyclerView.Adapter
    {
        /// <summary>
        /// The last element is not shown as a variation row; it feeds the header row, so the
        /// variation rows are all elements but the last.
        /// </summary>
        private List<ItemGradeV3> _itensDeVariacao;
        private readonly IEdicaoGradeViewModel _edicaoGradeViewModel;
        private readonly IExibirMensagemGradeV3Presenter _exibirMensagemGradeV3Presenter;
        private readonly IEdicaoDeItemV3 _edicaoDeItemV3;
        /// <summary>
        /// Holds only the handlers made by the latest variation bind; per-holder tracking lives in
        /// _eventosPorViewHolder.
        /// </summary>
        private EventHandler _eventoSelecionarTodos;
        private EventHandler _eventoLimparSelecao;
        /// <summary>
        /// Handlers currently attached to each variation holder's two buttons, so the next bind can
        /// detach exactly those. Entries are only added or replaced here, never removed.
        /// </summary>
        private readonly Dictionary<GradeV3ViewHolder, (EventHandler selecionarTodos, EventHandler limparSelecao)> _eventosPorViewHolder =
            new Dictionary<GradeV3ViewHolder, (EventHandler selecionarTodos, EventHandler limparSelecao)>();
        /// <summary>
        /// Order items already tied to products. ObterItemPedido appends the items it creates, so a
        /// product reuses its item until AtualizarItens replaces the list.
        /// </summary>
        private List<ModeloItemPedido> _itensAdicionados;
        private List<ModeloProduto> _modeloProdutos;
        private ModeloPedido _modeloPedido;
        /// <summary>
        /// Template item whose price table, currency, discounts, taxes and grid data are copied
        /// onto items created for products that have none yet.
        /// </summary>
        private readonly ModeloItemPedido _itemAgregador;
        /// <summary>
        /// Payload value that tells a variation bind to refresh only its checkboxes.
        /// </summary>
        private const int PayloadAtualizarApenasCheckbox = 1;

        private const int TipoVariacao = 0;
        private const int TipoCabecalhoProduto = 1;
        private const int TipoProduto = 2;
        private const int TipoRodapeProduto = 3;
        private const int TipoEmptyState = 4;
        private const int ViewDeErro = 5;
        /// <summary>
        /// One extra row at the end for the footer. The same constant also offsets the
        /// variation/header boundary, because the header takes the last variation item's position.
        /// </summary>
        private const int ItemAdicionalParaORodape = 1;

        public GradeV3Adapter(List<ItemGradeV3> itensDeVariacao,
            List<ModeloProduto> modeloProdutos,
            IEdicaoGradeViewModel edicaoGradeViewModel,
            IExibirMensagemGradeV3Presenter exibirMensagemGradeV3Presenter,
            ModeloPedido modeloPedido,
            ModeloItemPedido itemAgregador,
            IReadOnlyList<ModeloItemPedido> modeloItemPedidosAdicionados,
            IEdicaoDeItemV3 edicaoDeItemV3)
        {
            _itensDeVariacao = itensDeVariacao;
            _modeloProdutos = modeloProdutos;
            _edicaoGradeViewModel = edicaoGradeViewModel;
            _exibirMensagemGradeV3Presenter = exibirMensagemGradeV3Presenter;
            _edicaoDeItemV3 = edicaoDeItemV3;
            _modeloPedido = modeloPedido;
            _itemAgregador = itemAgregador;
            // Copied into a new list because ObterItemPedido appends to it.
            _itensAdicionados = modeloItemPedidosAdicionados.ToList();
        }

        /// <summary>
        /// The product count read before replacement decides whether rows were removed or inserted.
        /// Product rows begin at the new variation item count, so going from 5 to 3 products
        /// removes 2 rows starting there.
        /// </summary>
        public void AtualizarItens(List<ItemGradeV3> itens,
            List<ModeloProduto> modeloProdutos,
            IReadOnlyList<ModeloItemPedido> itensAdicionados,
            ModeloPedido modeloPedido)
        {
            _itensDeVariacao = itens;
            _itensAdicionados = itensAdicionados.ToList();

            var tamanhoAntigo = _modeloProdutos.Count;
            _modeloProdutos = modeloProdutos;
            _modeloPedido = modeloPedido;

            //Removendo itens
            if (modeloProdutos.Count < tamanhoAntigo)
            {
                var indiceDaPrimeiraPosicaoParaRemover = _itensDeVariacao.Count;

                NotifyItemRangeRemoved(indiceDaPrimeiraPosicaoParaRemover, tamanhoAntigo - modeloProdutos.Count);
            }

            if (modeloProdutos.Count > tamanhoAntigo)
            {
                var indiceDaPrimeiraPosicaoParaInserir = _itensDeVariacao.Count;

                NotifyItemRangeInserted(indiceDaPrimeiraPosicaoParaInserir, modeloProdutos.Count - tamanhoAntigo);
            }

            //Atualizando os itens que ainda persistem na lista
            NotifyItemRangeChanged(_itensDeVariacao.Count,
                _modeloProdutos.Count + ItemAdicionalParaORodape);

            // TipoVariacao is 0, so this range starts at the first row and covers every variation
            // row except the header. The payload makes each bind refresh only its checkboxes
            // instead of re-adding its variation items.
            NotifyItemRangeChanged(TipoVariacao, _itensDeVariacao.Count - ItemAdicionalParaORodape, PayloadAtualizarApenasCheckbox);
        }

        /// <summary>
        /// Left empty because all binding happens in the payload overload. When no payload is sent,
        /// that overload receives an empty list.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            //O android chama essa função por padrão do RecyclerAdapter quando o item não está sendo atualizado usando o payload
        }

        /// <summary>
        /// Dispatches on holder type. Empty-state and error holders fall through to the base call,
        /// which forwards to the empty overload above, so nothing is filled in for them.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position, IList<Java.Lang.Object>? payloads)
        {
            switch (holder)
            {
                case GradeV3ViewHolder variacaoViewHolder:
                    AtualizarViewsDaVariacao(position, payloads, variacaoViewHolder);
                    break;

                case GradeV3CabecalhoViewHolder cabecalhoViewHolder:
                    AtualizarViewsDoCabecalho(position, cabecalhoViewHolder);
                    break;

                case GradeV3ProdutoVariacaoViewHolder produtoVariacaoViewHolder:
                    AtualizarViewsDeProduto(position, produtoVariacaoViewHolder);
                    break;

                case GradeV3RodapeViewHolder gradeV3RodapeViewHolder:
                    AtualizarViewsDoRodape(position, gradeV3RodapeViewHolder);
                    break;

                default:
                    base.OnBindViewHolder(holder, position, payloads);
                    break;
            }
        }

        /// <summary>
        /// A full bind sets the name, reattaches the button handlers and rebuilds the item list. A
        /// checkbox-only bind stops right after setting the name.
        /// </summary>
        private void AtualizarViewsDaVariacao(
            int position,
            IList<Java.Lang.Object>? payloads,
            GradeV3ViewHolder variacaoViewHolder)
        {
            var variacao = _itensDeVariacao[position];
            variacaoViewHolder.NomeVariacao.Text = variacao.Variacao.Nome;

            if (DeveAtualizarApenasSelecaoDaVariacao(payloads))
            {
                AtualizarSelecaoDaVariacao(variacaoViewHolder, variacao);
                return;
            }

            ConfigurarEventosDeVariacao(variacaoViewHolder, variacao);

            variacaoViewHolder.AdicionarVariacoes(variacao.ItensVariacao);
        }

        private static bool DeveAtualizarApenasSelecaoDaVariacao(IList<Java.Lang.Object>? payloads)
        {
            // Only the first payload is read; an empty list means a full bind.
            return payloads.Count > 0 && payloads[0] != null && (int) payloads[0] == PayloadAtualizarApenasCheckbox;
        }

        /// <summary>
        /// Child i of the list is matched to ItensVariacao[i], so the rows must be in the same
        /// order as the items. The loop runs over the child count, so it does nothing when the list
        /// view is absent.
        /// </summary>
        private void AtualizarSelecaoDaVariacao(GradeV3ViewHolder variacaoViewHolder, ItemGradeV3 variacao)
        {
            var quantidadeItensDaVariacao = variacaoViewHolder.ListaDeItemVariacao?.ChildCount ?? 0;

            for (var i = 0; i < quantidadeItensDaVariacao; i++)
            {
                var itemVariacao = variacao.ItensVariacao[i];

                var checkBox = variacaoViewHolder.ListaDeItemVariacao
                    ?.GetChildAt(i)
                    ?.FindViewById<CheckBox>(Resource.Id.grade_v3_linha_de_variacao_checkbox);

                if (checkBox != null)
                {
                    checkBox.Checked =
                        _edicaoGradeViewModel.ItemVariacaoEstaSelecionado(itemVariacao.VariacaoId, itemVariacao.ID);
                }
            }
        }

        private void ConfigurarEventosDeVariacao(GradeV3ViewHolder variacaoViewHolder, ItemGradeV3 variacao)
        {
            // The previous handlers are removed before new ones are made. Without this, rebinding
            // would stack handlers and one tap would fire several times. The handlers are tracked
            // per view holder, so each holder removes the ones it last received.
            if (_eventosPorViewHolder.TryGetValue(variacaoViewHolder, out var eventosAnteriores))
            {
                variacaoViewHolder.BotaoSelecionarTodos.Click -= eventosAnteriores.selecionarTodos;
                variacaoViewHolder.BotaoLimparSelecao.Click -= eventosAnteriores.limparSelecao;
            }

            // The handler captures this bind's variation, so a recycled holder acts on the
            // variation it now shows.
            _eventoSelecionarTodos = (_, _) =>
            {
                _edicaoGradeViewModel.SelecionarTodosOsItensDaVariacao(variacao.Variacao.ID);
            };

            // An async lambda: the click handler returns at the first await while clearing
            // continues.
            _eventoLimparSelecao = async (_, _) =>
            {
                await _edicaoGradeViewModel.LimparOsItensDaVariacaoSelecionada(variacao.Variacao.ID);
            };

            variacaoViewHolder.BotaoSelecionarTodos.Click += _eventoSelecionarTodos;
            variacaoViewHolder.BotaoLimparSelecao.Click += _eventoLimparSelecao;
            _eventosPorViewHolder[variacaoViewHolder] = (_eventoSelecionarTodos, _eventoLimparSelecao);
        }

        private void AtualizarViewsDoRodape(int position, GradeV3RodapeViewHolder gradeV3RodapeViewHolder)
        {
            gradeV3RodapeViewHolder.AtualizarDados();
        }

        private void AtualizarViewsDoCabecalho(int position, GradeV3CabecalhoViewHolder cabecalhoViewHolder)
        {
            // The header position equals the last variation item's index, so the header title is
            // that item's variation name.
            var itemDeVariacao = _itensDeVariacao[position];

            cabecalhoViewHolder.AtualizarDados(itemDeVariacao.Variacao.Nome);
            cabecalhoViewHolder.ConfigurarParaExibirTodosOsProdutos();
        }

        /// <summary>
        /// Shows the product together with its order item, creating the item first if the product
        /// has none.
        /// </summary>
        private void AtualizarViewsDeProduto(int position,
            GradeV3ProdutoVariacaoViewHolder produtoVariacaoViewHolder)
        {
            var modeloProduto = ObterProduto(position);
            var modeloItemPedido = ObterItemPedido(modeloProduto);

            produtoVariacaoViewHolder.AtualizarDados(modeloProduto, modeloItemPedido);
        }

        /// <summary>
        /// Looks up the order item by product id. If none exists, it adds a zero-quantity item to
        /// the order, priced from the price table for the aggregator's table and this product, and
        /// copies the aggregator's other settings. The new item is kept in _itensAdicionados so
        /// that rebinding the same product reuses it.
        /// </summary>
        private ModeloItemPedido ObterItemPedido(ModeloProduto produto)
        {
            var item = _itensAdicionados.FirstOrDefault(item => item.ProdutoId == produto.Id);

            if(item is null)
            {
                var modeloTabelaPreco = Helper.ObterModeloTabelaPreco(_itemAgregador.TabelaPreco.Id, produto.Id);

                // produtoAgregadorCodigo and produtoAgregadorNome take this product's values, not
                // the aggregator's, and precoFinal is left null.
                item = _modeloPedido.AdicionarItem(
                    itemId: 0,
                    produto: produto,
                    tabelaPreco: modeloTabelaPreco,
                    cotacaoMoeda: _itemAgregador.CotacaoMoeda,
                    quantidade: new Quantidade(0),
                    descontosVendedor: _itemAgregador.DescontosEAcrescimosDoVendedor.ToArray(),
                    descontosDePromocao: _itemAgregador.DescontosDePromocao.ToArray(),
                    descontosDePolitica: _itemAgregador.DescontosDePolitica.ToArray(),
                    moeda: _itemAgregador.Moeda,
                    precoFinal: null,
                    ipi: _itemAgregador.Ipi,
                    tipoIpi: _itemAgregador.TipoIpi,
                    possuiSaldoFlex: _itemAgregador.PossuiSaldoFlex,
                    informacoesAdicionais: _itemAgregador.InformacoesAdicionais,
                    ordem: _itemAgregador.Ordem,
                    precoMinimo: _itemAgregador.PrecoMinimo,
                    temAcessoAoRecursoConfiguracaoST: _itemAgregador._temAcessoAoRecursoConfiguracaoST,
                    valorProdutoST: _itemAgregador.AliquotaST,
                    produtoGradeSnapshotID: _itemAgregador.ProdutoGradeSnapshotID,
                    grupoGrade: _itemAgregador.GrupoGrade,
                    produtoAgregadorCodigo: produto.Codigo,
                    produtoAgregadorNome: produto.Nome,
                    configuracaoIcmsSt: _itemAgregador.ConfiguracaoIcmsSt,
                    clienteSuframa: _itemAgregador._clienteSuframa,
                    categoriaId: _itemAgregador.CategoriaId
                ).itemPedido;

                _itensAdicionados.Add(item);
            }


            return item;
        }

        private ModeloProduto ObterProduto(int position)
        {
            var indice = ObterIndiceDoProduto(position);

            return _modeloProdutos[indice];
        }

        /// <summary>
        /// Products start right after the variation list, because the header occupies index Count -
        /// 1. With 3 variation items, position 4 maps to product index 1.
        /// </summary>
        private int ObterIndiceDoProduto(int position)
        {
            return position - _itensDeVariacao.Count;
        }

        /// <summary>
        /// Each view type inflates its own layout without attaching it to the parent, since
        /// RecyclerView attaches it. ViewDeErro and any unknown type log an error and show the
        /// error layout.
        /// </summary>
        public override RecyclerView.ViewHolder? OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case GradeV3Adapter.TipoVariacao:
                    var root = LayoutInflater.From(parent.Context)
                        ?.Inflate(Resource.Layout.grade_v3_grid_view_variacao, parent, false);

                    return new GradeV3ViewHolder(root, parent, _edicaoGradeViewModel);

                case GradeV3Adapter.TipoCabecalhoProduto:
                    var layoutPai = LayoutInflater.From(parent.Context)
                        ?.Inflate(Resource.Layout.grade_v3_grid_view_de_cabecalho, parent, false);

                    return new GradeV3CabecalhoViewHolder(layoutPai, _edicaoGradeViewModel);

                case GradeV3Adapter.TipoProduto:
                    var layoutProdutoDefault = LayoutInflater.From(parent.Context)
                        ?.Inflate(
                            Resource.Layout.grade_item_variacao_default,
                            parent,
                            false);

                    return new GradeV3ProdutoVariacaoViewHolder(layoutProdutoDefault,
                        parent,
                        _edicaoGradeViewModel,
                        _edicaoDeItemV3);

                case GradeV3Adapter.TipoRodapeProduto:
                    var layoutRodape = LayoutInflater.From(parent.Context)
                        ?.Inflate(Resource.Layout.grade_v3_grid_view_de_rodape, parent, false);

                    return new GradeV3RodapeViewHolder(layoutRodape, _edicaoGradeViewModel, _exibirMensagemGradeV3Presenter);

                case GradeV3Adapter.TipoEmptyState:
                    var layout = LayoutInflater.From(parent.Context)
                        ?.Inflate(
                            Resource.Layout.grade_v3_empty_state,
                            parent,
                            false);

                    return new GradeV3AdicionarEmptyStateViewHolder(layout);

                default:
                    DevLogGateway.LogarErro(new Exception("Erro ao exibir lista de itens de Grade V3"));

                    var layoutError = LayoutInflater.From(parent.Context)
                        ?.Inflate(Resource.Layout.grade_v3_com_erro, parent, false);

                    return new GradeV3ViewDeErro(layoutError, parent);
            }
        }

        /// <summary>
        /// The order of these checks matters. Variation and header come first, so with no products
        /// the empty state takes the footer slot. The empty state is tested before the footer, so
        /// no footer shows then.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (EhViewDeVariacao(position))
            {
                return TipoVariacao;
            }

            if (EhViewDeCabecalhoDosProdutos(position))
            {
                return TipoCabecalhoProduto;
            }

            if (EhEmptyState)
            {
                return TipoEmptyState;
            }

            if (EhViewDeRodapeDosProdutos(position))
            {
                return TipoRodapeProduto;
            }

            if (EhViewDeProdutos(position))
            {
                return TipoProduto;
            }

            return ViewDeErro;
        }

        private bool EhEmptyState => _modeloProdutos.Count == 0;

        /// <summary>
        /// Variation items (header included), plus products, plus the footer or empty-state row.
        /// </summary>
        public override int ItemCount => _itensDeVariacao.Count            //Variações dos produtos
                                         + _modeloProdutos.Count
                                         + ItemAdicionalParaORodape;
        
        private bool EhViewDeVariacao(int posicao) => posicao < _itensDeVariacao.Count - ItemAdicionalParaORodape;
        private bool EhViewDeCabecalhoDosProdutos(int posicao) => posicao == _itensDeVariacao.Count - ItemAdicionalParaORodape;
        private bool EhViewDeProdutos(int posicao) => posicao > _itensDeVariacao.Count - ItemAdicionalParaORodape;
        private bool EhViewDeRodapeDosProdutos(int posicao) => posicao == ItemCount - ItemAdicionalParaORodape;
    }

    /// <summary>
    /// Holds the empty-state layout and has no behavior; nothing is bound to it.
    /// </summary>
    public class GradeV3AdicionarEmptyStateViewHolder : RecyclerView.ViewHolder
    {
        public GradeV3AdicionarEmptyStateViewHolder(View itemView) : base(itemView)
        {
        }
    }
}
