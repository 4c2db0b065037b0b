/*
 * Counts, for each product, how many grade entries in its snapshot are active. Snapshots are read
 * through a gateway built when the service is created.
 */
using Core.Produtos.Grades.V3.Gateways;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Produtos.Grades.V3
{
    public class GradeV3Service
    {
        private readonly IProdutoGradeSnapshotGateway _produtoGradeSnapshotGateway = ProdutoGradeSnapshotGatewaySQLiteFactory.Make();

        public Dictionary<int, int> ObterQuantidadeDeOpcoesDosProdutosDeGrade(List<int> produtosIds)
        {
            List<ProdutoGradeSnapshot> agregadores = _produtoGradeSnapshotGateway.ObterPorProdutosIds(produtosIds);
            Dictionary<int, int> quantidadeDeOpcoesPorProdutoId = new Dictionary<int, int>();

            foreach (ProdutoGradeSnapshot agregador in agregadores)
            {
                if (agregador != null)
                {
                    // Null snapshots are skipped, and a product without a snapshot is absent from
                    // the result. A later snapshot for the same product overwrites an earlier
                    // count.
                    quantidadeDeOpcoesPorProdutoId[agregador.ProdutoId] = agregador.ListaProdutoGrades.Count(pg => pg.Ativo);
                }
            }

            return quantidadeDeOpcoesPorProdutoId;
        }
    }
}
