/*
 * Feeds a RecyclerView that lists only the order items already added: a header row at position 0,
 * one row per item, then a footer. With no items the list shrinks to one row, shown as an empty
 * state whose button switches to another tab. AtualizarItens replaces the list and rebinds
 * everything. Nothing here creates order items, and each row shows the item's own product.
 */
using System;
using System.Collections.Generic;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.ViewModels;

namespace App.Droid.Pedidos.GradeV3
{
    public class GradeV3AdapterJaAdicionados : RecyclerView.Adapter
    {
        private IReadOnlyList<ModeloItemPedido> _modeloItemPedido;
        private readonly IEdicaoGradeViewModel _edicaoGradeViewModel;
        private readonly IAlterarAbaGradeV3 _alterarAbaGradeV3;
        private readonly IExibirMensagemGradeV3Presenter _exibirMensagemGradeV3Presenter;
        private readonly IEdicaoDeItemV3 _edicaoDeItemV3;
        private const int TipoCabecalhoProduto = 1;
        private const int TipoProduto = 2;
        private const int TipoRodapeProduto = 3;
        private const int TipoEmptyState = 4;
        private const int ViewDeErro = 5;
        private const int ItemAdicionalParaORodape = 1;
        /// <summary>
        /// Offset between adapter positions and list indices, so position 1 shows item 0.
        /// </summary>
        private const int ItemAdicionalParaOCabecalho = 1;

        public GradeV3AdapterJaAdicionados(IReadOnlyList<ModeloItemPedido> modeloItemPedido,
            IEdicaoGradeViewModel edicaoGradeViewModel,
            IAlterarAbaGradeV3 alterarAbaGradeV3,
            IExibirMensagemGradeV3Presenter exibirMensagemGradeV3Presenter,
            IEdicaoDeItemV3 edicaoDeItemV3)
        {
            _modeloItemPedido = modeloItemPedido;
            _edicaoGradeViewModel = edicaoGradeViewModel;
            _alterarAbaGradeV3 = alterarAbaGradeV3;
            _exibirMensagemGradeV3Presenter = exibirMensagemGradeV3Presenter;
            _edicaoDeItemV3 = edicaoDeItemV3;
        }

        /// <summary>
        /// Replaces the whole list and rebinds every row, so no range or payload notifications are
        /// needed.
        /// </summary>
        public void AtualizarItens(List<ModeloItemPedido> modeloItemPedido)
        {
            _modeloItemPedido = modeloItemPedido;

            NotifyDataSetChanged();
        }

        /// <summary>
        /// The empty-state holder matches no case, so it stays as created.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            switch (holder)
            {
                case GradeV3CabecalhoViewHolder cabecalhoViewHolder:
                    AtualizarViewsDoCabecalho(cabecalhoViewHolder);
                    break;

                case GradeV3ProdutoVariacaoViewHolder produtoVariacaoViewHolder:
                    AtualizarViewsDeProduto(position, produtoVariacaoViewHolder);
                    break;

                case GradeV3RodapeViewHolder gradeV3RodapeViewHolder:
                    AtualizarViewsDoRodape(gradeV3RodapeViewHolder);
                    break;
            }
        }

        private void AtualizarViewsDoRodape(GradeV3RodapeViewHolder gradeV3RodapeViewHolder)
        {
            gradeV3RodapeViewHolder.AtualizarDados();
        }

        private void AtualizarViewsDoCabecalho(GradeV3CabecalhoViewHolder cabecalhoViewHolder)
        {
            // The header always shows this fixed title, not a variation name.
            cabecalhoViewHolder.AtualizarDados("Opções adicionadas");
            cabecalhoViewHolder.ConfigurarParaExibirApenasOsProdutosAdicionados();
        }

        private void AtualizarViewsDeProduto(int position,
            GradeV3ProdutoVariacaoViewHolder produtoVariacaoViewHolder)
        {
            var modeloItemPedido = ObterItemPedido(position);

            produtoVariacaoViewHolder.AtualizarDados(modeloItemPedido.Produto, modeloItemPedido);
        }

        /// <summary>
        /// Position 0 is the header, so position p maps to item p - 1. With 3 items, positions 1 to
        /// 3 map to items 0 to 2.
        /// </summary>
        private ModeloItemPedido ObterItemPedido(int position)
        {
            var posicao = position - ItemAdicionalParaOCabecalho;
            return _modeloItemPedido[posicao];
        }

        /// <summary>
        /// Uses the same layouts as the full grid, except that the empty state has its own layout
        /// and receives the tab switcher for its button.
        /// </summary>
        public override RecyclerView.ViewHolder? OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case GradeV3AdapterJaAdicionados.TipoCabecalhoProduto:
                    var layoutPai = LayoutInflater.From(parent.Context)
                        ?.Inflate(Resource.Layout.grade_v3_grid_view_de_cabecalho, parent, false);

                    return new GradeV3CabecalhoViewHolder(layoutPai, _edicaoGradeViewModel);

                case GradeV3AdapterJaAdicionados.TipoProduto:
                    var layoutProdutoDefault = LayoutInflater.From(parent.Context)
                        ?.Inflate(
                            Resource.Layout.grade_item_variacao_default,
                            parent,
                            false);

                    return new GradeV3ProdutoVariacaoViewHolder(layoutProdutoDefault,
                        parent,
                        _edicaoGradeViewModel,
                        _edicaoDeItemV3);

                case GradeV3AdapterJaAdicionados.TipoRodapeProduto:
                    var layoutRodape = LayoutInflater.From(parent.Context)
                        ?.Inflate(Resource.Layout.grade_v3_grid_view_de_rodape, parent, false);

                    return new GradeV3RodapeViewHolder(layoutRodape, _edicaoGradeViewModel, _exibirMensagemGradeV3Presenter);

                case GradeV3AdapterJaAdicionados.TipoEmptyState:
                    var layout = LayoutInflater.From(parent.Context)
                        ?.Inflate(
                            Resource.Layout.grade_v3_empty_state_ja_adicionados,
                            parent,
                            false);

                    return new GradeV3JaAdicionadosEmptyStateViewHolder(layout,
                        parent,
                        _alterarAbaGradeV3);

                default:
                    DevLogGateway.LogarErro(new Exception("Erro ao exibir lista de itens de Grade V3"));

                    var layoutError = LayoutInflater.From(parent.Context)
                        ?.Inflate(Resource.Layout.grade_v3_com_erro, parent, false);

                    return new GradeV3ViewDeErro(layoutError, parent);
            }
        }


        /// <summary>
        /// The empty state is checked first, so the single row that ItemCount gives an empty list
        /// is never shown as a header. The footer is tested before products because posicao &gt; 0
        /// also matches the last row.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            if (EhEmptyState)
            {
                return TipoEmptyState;
            }

            if (EhViewDeCabecalhoDosProdutos(position))
            {
                return TipoCabecalhoProduto;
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

        public bool EhEmptyState => _modeloItemPedido.Count == 0;

        /// <summary>
        /// With 3 items, the header, 3 rows and the footer give 5. With none, the count is 1, for
        /// the empty-state row.
        /// </summary>
        public override int ItemCount =>
            _modeloItemPedido.Count is 0
                ? ItemAdicionalParaOCabecalho
                : _modeloItemPedido.Count + ItemAdicionalParaOCabecalho + ItemAdicionalParaORodape;

        private bool EhViewDeCabecalhoDosProdutos(int posicao) => posicao == 0;
        private bool EhViewDeProdutos(int posicao) => posicao > 0;
        private bool EhViewDeRodapeDosProdutos(int posicao) => posicao == ItemCount - 1;
    }
}
