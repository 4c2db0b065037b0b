/*
 * ProdutoServiceFactory loads the grade data for one snapshot through SQLite gateways and wraps it
 * in a ProdutoService. The steps are ordered because each query needs the previous result. The
 * snapshot gives the grade product Ids, those give the variation links, and the links give the
 * variation item Ids to fetch. All variations for the company and the represented party are loaded
 * without filtering.
 */
using Core.Produtos.Grades.V3;
using Core.Produtos.Grades.V3.Gateways;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Modelo.Helpers
{
    public static class ProdutoServiceFactory
    {
        public static ProdutoService Make(int snapshotId, int empresaId, int representadaId)
        {
            var produtoGradeSnapshotGateway = ProdutoGradeSnapshotGatewaySQLiteFactory.Make();
            var produtosItemVariacoesSQLiteGateway = ProdutoItemVariacaoGatewayFactory.Make();
            var variacoesGateway = VariacaoGatewaySQLiteFactory.Make(empresaId, representadaId);
            var itemVariacoesGateway = ItemVariacaoGatewaySQLiteFactory.Make();

            var produtoGradeIds = ObterProdutoGrades(produtoGradeSnapshotGateway, snapshotId);
            var produtosItemVariacoes = produtosItemVariacoesSQLiteGateway.ObterPorProdutoIds(produtoGradeIds)
                .ToList();

            var variacoes = variacoesGateway.Obter().ToList();

            var itemVariacoesIds = produtosItemVariacoes.Select(item => item.ItemVariacaoId).ToList();
            var itemVariacoes = itemVariacoesGateway.Obter(itemVariacoesIds).ToList();

            return new ProdutoService(
                produtosItemVariacoes,
                itemVariacoes,
                variacoes
            );
        }

        /// <summary>
        /// A missing snapshot yields an empty Id list. The service is then built from empty links,
        /// so ObterNome returns an empty string and ObterCor returns null.
        /// </summary>
        private static List<int> ObterProdutoGrades(IProdutoGradeSnapshotGateway produtoGradeSnapshotGateway,
            int? produtoGradeSnapshotID)
        {
            var snapshot = produtoGradeSnapshotGateway.ObterPorSnapshotId(produtoGradeSnapshotID);
            return snapshot?.ProdutoGradesIds ?? new List<int>(0);
        }
    }
}
