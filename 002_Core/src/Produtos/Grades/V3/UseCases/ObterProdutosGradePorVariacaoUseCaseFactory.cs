/*
 * Builds ObterProdutosGradePorVariacaoUseCase from a new link gateway, the grade-items use case
 * scoped to empresaId and representadaId, and the given product model.
 */
using Core.Pedidos.Modelo;
using Core.Produtos.Grades.V3.Gateways;

namespace Core.Produtos.Grades.V3.UseCases
{
    public static class ObterProdutosGradePorVariacaoUseCaseFactory
    {
        public static ObterProdutosGradePorVariacaoUseCase Make(
            int empresaId,
            int representadaId,
            ModeloProduto modeloProdutoAgregador)
        {
            
            // This is a separate gateway instance from the one the grade-items use case builds for
            // itself.
            IProdutoItemVariacaoGateway produtoItemVariacaoGateway = ProdutoItemVariacaoGatewayFactory.Make();
            IObterItensDeGradeV3UseCase obterItensDeGradeV3UseCase = ObterItensDeGradeV3UseCaseFactory.Make(empresaId, representadaId);
            
            return new ObterProdutosGradePorVariacaoUseCase(
                produtoItemVariacaoGateway,
                modeloProdutoAgregador,
                obterItensDeGradeV3UseCase);
        }
    }
}
