/*
 * Creates the SQLite product gateway for an account ID and returns it as IProdutoGateway.
 */
namespace Core.Produtos
{
    public static class ProdutoGatewaySQLiteFactory
    {
        public static IProdutoGateway Make(int contaId)
        {
            return new ProdutoGatewaySQLite(contaId);
        }
    }
}
