/*
 * Loads variation items from representadas_itemvariacao whose ids are in the given list, sorted by
 * name. The ids are spliced into the SQL IN clause as text.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Produtos.Grades.V3.Gateways
{
    public class ItemVariacaoGatewaySQLite : IItemVariacaoGateway
    {
        public IEnumerable<ItemVariacao> Obter(List<int> itemVariacaoIds)
        {
            // Example: [3, 7] becomes "3, 7", so the query reads "in (3, 7)".
            var idsSeparadosPorVirgula = string.Join(", ", itemVariacaoIds);
        
            var sqlQuery = $@"
                SELECT itemvariacao.* 
                FROM representadas_itemvariacao itemvariacao 
                WHERE itemvariacao.id in ({idsSeparadosPorVirgula})
                ORDER BY itemvariacao.nome
                ";

            return MobileBD.bd.database.Query<ItemVariacao>(sqlQuery);
        }
    }
}
