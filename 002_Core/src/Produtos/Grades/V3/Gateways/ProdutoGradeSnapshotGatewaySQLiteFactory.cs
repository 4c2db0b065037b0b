/*
 * Returns a new ProdutoGradeSnapshotGatewaySQLite behind the IProdutoGradeSnapshotGateway
 * interface.
 */
namespace Core.Produtos.Grades.V3.Gateways
{
    public static class ProdutoGradeSnapshotGatewaySQLiteFactory
    {
        public static IProdutoGradeSnapshotGateway Make()
        {
            return new ProdutoGradeSnapshotGatewaySQLite();
        }
    }
}
