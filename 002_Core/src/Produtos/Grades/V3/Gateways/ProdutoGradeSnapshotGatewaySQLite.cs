/*
 * Reads grade snapshots of products from the local database. Lookups are by snapshot id, by a set
 * of product ids, for the newest snapshot of one product by DataCriacao, or for that product's
 * snapshot id alone through raw SQL. Every lookup except the one by snapshot id skips rows marked
 * Excluido.
 */
using Core.Infraestrutura.Database;
using System.Collections.Generic;
using System.Linq;

namespace Core.Produtos.Grades.V3.Gateways
{
    public class ProdutoGradeSnapshotGatewaySQLite : IProdutoGradeSnapshotGateway
    {
        /// <summary>
        /// Returns null when no snapshot has that ID.
        /// </summary>
        public ProdutoGradeSnapshot ObterPorSnapshotId(int? produtoGradeSnapshotId)
        {
            return MobileBD.bd.database
                .Table<ProdutoGradeSnapshot>()
                .FirstOrDefault(snapshot => snapshot.ID == produtoGradeSnapshotId);
        }
        
        public List<ProdutoGradeSnapshot> ObterPorProdutosIds(List<int> produtosIds)
        {
            
            return MobileBD.bd.database
                .Table<ProdutoGradeSnapshot>()
                .Where(snapshot => produtosIds.Contains(snapshot.ProdutoId) && !snapshot.Excluido)
                .ToList();
        }

        /// <summary>
        /// Sorting by creation date, newest first, before FirstOrDefault picks the latest
        /// non-excluded snapshot when a product has several.
        /// </summary>
        public ProdutoGradeSnapshot ObterPorProdutoId(int produtoId)
        {
            return MobileBD.bd.database
                .Table<ProdutoGradeSnapshot>()
                .OrderByDescending(snapshot => snapshot.DataCriacao)
                .FirstOrDefault(snapshot => snapshot.ProdutoId == produtoId && !snapshot.Excluido);
        }

        /// <summary>
        /// The product id is bound as the "?" parameter instead of being spliced into the text. The
        /// scalar is the id from the first row the query returns.
        /// </summary>
        public int ObterIdPorProdutoId(int produtoId)
        {
            var sql = $@"SELECT id
                                   FROM produto_grade_snapshot
                                  WHERE produto_id = ? AND excluido = false";
            return MobileBD.bd.database
                .ExecuteScalar<int>(sql, produtoId);
        }

    }
}
