/*
 * Loads the rows that link products to variation items from representadas_produtoitemvariacao. One
 * method filters by product ids and the other by variation-item ids. Both join the ids with ", ",
 * splice them into an IN clause and map the rows through Query. Neither query has an ORDER BY.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Produtos.Grades.V3.Gateways
{
    public class ProdutoItemVariacaoGatewaySQLite : IProdutoItemVariacaoGateway
    {
        public IEnumerable<ProdutoItemVariacao> ObterPorProdutoIds(List<int> produtoIds)
        {
            // Example: produtoIds [10, 20] gives "produto_id in (10, 20)".
            string idsSeparadosPorVirgula = string.Join(", ", produtoIds);
            string sqlQuery = $@"
                SELECT produto_item_variacao.* 
                FROM representadas_produtoitemvariacao produto_item_variacao 
                WHERE produto_item_variacao.produto_id in ({idsSeparadosPorVirgula})
                ";

            return MobileBD.bd.database.Query<ProdutoItemVariacao>(sqlQuery);
        }

        public IEnumerable<ProdutoItemVariacao> ObterPorItemVariacaoIds(List<int> itemVariacaoIds)
        {
            // Same construction as the product filter, applied to item_variacao_id.
            string idsSeparadosPorVirgula = string.Join(", ", itemVariacaoIds);
            string sqlQuery = $@"
                SELECT produto_item_variacao.* 
                FROM representadas_produtoitemvariacao produto_item_variacao 
                WHERE produto_item_variacao.item_variacao_id in ({idsSeparadosPorVirgula})
                ";

            return MobileBD.bd.database.Query<ProdutoItemVariacao>(sqlQuery);
        }
    }
}
