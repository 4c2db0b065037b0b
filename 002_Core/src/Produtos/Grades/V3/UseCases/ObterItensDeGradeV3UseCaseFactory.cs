/*
 * Assembles ObterItensDeGradeV3UseCase from its four gateways, each taken from its own factory.
 * Only the variation gateway takes empresaId and representadaId; the other three are created
 * without parameters.
 */
using Core.Produtos.Grades.V3.Gateways;
using IProdutoGradeSnapshotGateway = Core.Produtos.Grades.V3.Gateways.IProdutoGradeSnapshotGateway;
using IProdutoItemVariacaoGateway = Core.Produtos.Grades.V3.Gateways.IProdutoItemVariacaoGateway;

namespace Core.Produtos.Grades.V3.UseCases
{
    public static class ObterItensDeGradeV3UseCaseFactory
    {
        public static ObterItensDeGradeV3UseCase Make(int empresaId, int representadaId)
        {
            // Because the empresa/representada pair is fixed here, the use case reads variations
            // for that pair only.
            IVariacaoGateway variacaoGateway = VariacaoGatewaySQLiteFactory.Make(empresaId, representadaId);
            IItemVariacaoGateway itemVariacaoGateway = ItemVariacaoGatewaySQLiteFactory.Make();
            IProdutoItemVariacaoGateway produtoItemVariacaoGateway = ProdutoItemVariacaoGatewayFactory.Make();
            IProdutoGradeSnapshotGateway produtoGradeSnapshotGateway = ProdutoGradeSnapshotGatewaySQLiteFactory.Make();
            
            return new ObterItensDeGradeV3UseCase(variacaoGateway,
                itemVariacaoGateway,
                produtoItemVariacaoGateway,
                produtoGradeSnapshotGateway);
        }
    }
}
