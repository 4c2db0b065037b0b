/*
 * Reads product prices per price table from SQLite, either in bulk as a nested lookup or one price
 * at a time. Only the single-price lookup filters by the company given at construction.
 */
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.TabelasDePreco;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace Core.Produtos
{
    public class ProdutoTabelaPrecoGatewaySQLite : Gateway<ProdutoTabelaPreco>, IProdutoTabelaPrecoGateway
    {
        private readonly int _empresaId;

        public ProdutoTabelaPrecoGatewaySQLite(int empresaId)
        {
            _empresaId = empresaId;
        }

        /// <summary>
        /// The result maps product ID to a map of table ID to price. Only non-deleted rows count,
        /// the first row per product and table wins, and products with no price are absent.
        /// Example: rows (5, 1, 10.00) and (5, 2, 12.50) give {5: {1: 10.00, 2: 12.50}}.
        /// </summary>
        public Dictionary<int, Dictionary<int, decimal>> ObterMapeamentoDePrecos(IEnumerable<Produto> produtos)
        {
            var resultado = new Dictionary<int, Dictionary<int, decimal>>();

            string query = $@"
                SELECT 
                    produto_id,
                    tabela_id,
                    preco 
                FROM representadas_produtotabelapreco
                WHERE excluido = 0
                AND produto_id IN ({string.Join(",", produtos.Select(p => p.ID))})";

            foreach (var linha in MobileBD.bd.database.Query<DadosPreco>(query))
            {
                if (!resultado.ContainsKey(linha.ProdutoID))
                    resultado[linha.ProdutoID] = new Dictionary<int, decimal>();

                if (!resultado[linha.ProdutoID].ContainsKey(linha.TabelaPrecoID))
                    resultado[linha.ProdutoID].Add(linha.TabelaPrecoID, linha.Preco);
            }

            return resultado;
        }

        public decimal? ObterPrecoDoProdutoNaTabela(int produtoId, int tabelaDePrecoId)
        {
            // The null-conditional operator yields null when no matching row is found.
            return Obter(p => p.Excluido == false && p.ProdutoID == produtoId && p.TabelaPrecoID == tabelaDePrecoId && p.EmpresaID == _empresaId)?.Preco;
        }

        /// <summary>
        /// Returns the prices in one table for every non-deleted grade item under the given
        /// aggregator; no company filter is applied.
        /// </summary>
        public List<ProdutoTabelaPreco> ObterTabelaPrecosItemGrade(int tabelaPrecoId, int produtoAgregadorId)
        {
            var resultado = MobileBD.bd.database.Query<ProdutoTabelaPreco>(
               $@"
                SELECT ptp.*
                FROM representadas_produtotabelapreco ptp
                INNER JOIN representadas_produto p on p.id == ptp.produto_id
                WHERE ptp.excluido = 0
                AND p.excluido = 0
                AND ptp.tabela_id = ?
                AND p.produto_agregador_id=?
            "
             , tabelaPrecoId, produtoAgregadorId);
            return resultado;
        }

        /// <summary>
        /// Row shape for the bulk query; the Column attributes map its three selected columns.
        /// </summary>
        private class DadosPreco
        {
            [Column("produto_id")]
            public int ProdutoID { get; set; }

            [Column("tabela_id")]
            public int TabelaPrecoID { get; set; }

            [Column("preco")]
            public decimal Preco { get; set; }
        }
    }
}
