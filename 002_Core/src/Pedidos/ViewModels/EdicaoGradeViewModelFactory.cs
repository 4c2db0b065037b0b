/*
 * Builds an edit-grid view model for one aggregating product. It loads the product by ID and uses
 * its represented company to scope the variation gateway and the per-variation product lookup. The
 * product is converted to its model form, and the grid item use case is wired from the variation,
 * item-variation, product-item-variation and snapshot gateways.
 */
using Core.Pedidos.Modelo.Helpers;
using Core.Produtos;
using Core.Produtos.Grades.V3.Gateways;
using Core.Produtos.Grades.V3.UseCases;

namespace Core.Pedidos.ViewModels
{
    public static class EdicaoGradeViewModelFactory
    {
        public static EdicaoGradeViewModel Make(int empresaId, int produtoAgregadorID, IAoAtualizarVariacaoSelecionada aoAtualizarDadosDaViewModel, bool representadaControlaEstoque, string grupoGrade)
        {
            var produtoGateway = ProdutoGatewaySQLiteFactory.Make(empresaId);
            var produtoItemVariacaoGateway = ProdutoItemVariacaoGatewayFactory.Make();
            var itemVariacaoGateway = ItemVariacaoGatewaySQLiteFactory.Make();
            // Must be loaded before the variation gateway, because its RepresentadaID scopes that
            // gateway and the per-variation use case.
            var produtoAgregador = produtoGateway.BuscarPorID(produtoAgregadorID);
            var variacaoGateway = VariacaoGatewaySQLiteFactory.Make(empresaId, produtoAgregador.RepresentadaID);
            var produtoGradeSnapshotGateway = ProdutoGradeSnapshotGatewaySQLiteFactory.Make();
            var modeloProduto = Helper.ConverterProdutoParaModeloProduto(produtoAgregador);

            // The snapshot gateway passed last comes from a second factory call, not from the
            // variable handed to the grid item use case.
            return new EdicaoGradeViewModel(
                modeloProduto,
                produtoGateway,
                new ObterItensDeGradeV3UseCase(variacaoGateway, itemVariacaoGateway, produtoItemVariacaoGateway, produtoGradeSnapshotGateway),
                ObterProdutosGradePorVariacaoUseCaseFactory.Make(empresaId, produtoAgregador.RepresentadaID, modeloProduto),
                aoAtualizarDadosDaViewModel,
                representadaControlaEstoque,
                grupoGrade,
                ProdutoGradeSnapshotGatewaySQLiteFactory.Make());
        }
    }
}
