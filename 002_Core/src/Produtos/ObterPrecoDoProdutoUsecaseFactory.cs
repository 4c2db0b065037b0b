/*
 * Wires ObterPrecoDoProdutoUsecase to the SQLite product price-table gateway built by its own
 * factory.
 */
namespace Core.Produtos
{
    public class ObterPrecoDoProdutoUsecaseFactory
    {
        public static ObterPrecoDoProdutoUsecase Make()
        {
            return new ObterPrecoDoProdutoUsecase(ProdutoTabelaPrecoGatewaySQLiteFactory.Make());
        }
    }
}
