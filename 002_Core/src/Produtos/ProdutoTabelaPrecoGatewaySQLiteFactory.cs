/*
 * Builds the price-table gateway, scoped to the company of the current logged-in session.
 */
using Core.Infraestrutura.Utils;

namespace Core.Produtos
{
    public class ProdutoTabelaPrecoGatewaySQLiteFactory
    {
        public static ProdutoTabelaPrecoGatewaySQLite Make()
        {
            return new ProdutoTabelaPrecoGatewaySQLite(Sessao.sessao.EmpresaLogada.ID);
        }
    }
}
