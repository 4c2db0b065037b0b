/*
 * Reads payment conditions for one company from the local SQLite database. Queries built with the
 * LINQ table API filter by that company, while the raw SQL queries filter by it only where
 * empresa_id appears in them. Every listing skips deleted rows. Supplier-wide listings include
 * conditions with representada_id 0 alongside the supplier's own, and client listings come from a
 * join with the client link table.
 */
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using System.Linq;

namespace Core.CondicoesDePagamento
{
    public class CondicaoPagamentoSQLiteGateway : ICondicaoPagamentoGateway
    {
        /// <summary>
        /// Company scope, set once at construction and applied by the queries that reference it.
        /// </summary>
        private readonly int _empresaId;

        public CondicaoPagamentoSQLiteGateway(int empresaId)
        {
            _empresaId = empresaId;
        }

        public ICondicaoPagamento BuscarCondicaoDePagamentoPorID(int condicaoDePagamentoID)
        {
            // Deleted conditions are still returned here; only a missing row for this company
            // throws.
            return MobileBD.bd.database.Table<CondicaoPagamento>()
                 .FirstOrDefault(c => c.ID == condicaoDePagamentoID && c.EmpresaID == _empresaId)
                 ?? throw new CondicaoPagamentoInexistenteException(condicaoDePagamentoID);
        }

        public string ObterApenasNomeCondicaoDePagamentoNaoExcluidaPorId(int id)
        {
            var sql = @"SELECT nome
                                   FROM pedidos_condicaopagamento
                                  WHERE id = ?
                                    AND excluido = 0";

            // Yields the name, or no name when the ID is absent or deleted; this query applies no
            // company filter.
            return MobileBD.bd.database.ExecuteScalar<string>(sql, id);
        }

        private static string ObterSelectBaseCondicoesDePagamentoVinculadasAoCliente(bool buscarApenasId)
        {
            // buscarApenasId selects only condicao.id for scalar reads, and the whole row
            // otherwise. The two placeholders bind client ID first and supplier ID second. Every
            // filter sits in the inner join's ON clause, and results are ordered by the stored
            // name.
            return $@"SELECT {(buscarApenasId ? "condicao.id" : "condicao.*")}
                        FROM pedidos_condicaopagamento AS condicao
                  INNER JOIN representadas_condicaopagamentocliente AS vinculo
                          ON (vinculo.cliente_id = ?
                         AND condicao.representada_id = ?
                         AND condicao.id = vinculo.condicao_pagamento_id
                         AND condicao.excluido = 0
                         AND vinculo.excluido = 0)
                    ORDER BY condicao.nome ASC";
        }

        public IEnumerable<ICondicaoPagamento> BuscarCondicoesDePagamentoVinculadasAoCliente(int representadaID, int clienteID)
        {
            var parameters = new object[] { clienteID.ToString(), representadaID.ToString() };

            return MobileBD.bd.database.Query<CondicaoPagamento>(ObterSelectBaseCondicoesDePagamentoVinculadasAoCliente(false), parameters);
        }

        public IEnumerable<int> BuscarApenasIdsCondicoesDePagamentoVinculadasAoCliente(int representadaId, int clienteId)
        {
            var parameters = new object[] { clienteId.ToString(), representadaId.ToString() };

            return MobileBD.bd.database.QueryScalars<int>(ObterSelectBaseCondicoesDePagamentoVinculadasAoCliente(true), parameters);
        }

        public IEnumerable<ICondicaoPagamento> BuscarCondicoesDePagamentoParaRepresentada(int representadaID)
        {
            // The first ToList runs the SQL. Sorting then happens in memory on the trimmed,
            // accent-stripped name, so accented and unaccented initials sort together.
            return MobileBD.bd.database.Table<CondicaoPagamento>()
                     .Where(c => c.EmpresaID == _empresaId)
                     .Where(c => (c.RepresentadaID == representadaID || c.RepresentadaID == 0) && c.Excluido == false)
                     .ToList()
                     .OrderBy(c => Formatacao.RemoverAcentos(c.Nome.Trim()))
                     .ToList();
        }

        /// <summary>
        /// Like BuscarCondicoesDePagamentoParaRepresentada, restricted to the given ids: conditions of
        /// the company for the supplier or with RepresentadaID 0, deleted ones left out.
        /// </summary>
        public IEnumerable<ICondicaoPagamento> BuscarCondicoesDePagamentoPorListaDeIds(IEnumerable<int> ids, int representadaID)
        {
            // Copied to a list once so the Contains filter below reads a fixed set of IDs; an
            // empty input yields an empty result.
            var listaDeIds = ids.ToList();

            return MobileBD.bd.database.Table<CondicaoPagamento>()
                     .Where(c => c.EmpresaID == _empresaId)
                     .Where(c => (c.RepresentadaID == representadaID || c.RepresentadaID == 0) && c.Excluido == false)
                     .Where(c => listaDeIds.Contains(c.ID))
                     .ToList()
                     .OrderBy(c => Formatacao.RemoverAcentos(c.Nome.Trim()))
                     .ToList();
        }

        public int BuscarQuantidadeCondicoesDePagamentoParaRepresentada(int representadaID)
        {
            // Counts with the same supplier-or-zero, company and not-deleted rules as
            // BuscarCondicoesDePagamentoParaRepresentada.
            return MobileBD.bd.database.ExecuteScalar<int>("SELECT COUNT(condicao.id) FROM pedidos_condicaopagamento AS condicao WHERE (condicao.representada_id = ? OR condicao.representada_id = 0) AND condicao.empresa_id = ? AND condicao.excluido = 0", new string[] { representadaID.ToString(), _empresaId.ToString() });
        }

        public bool PossuiCondicoesPreCadastradas(int representadaId)
        {
            // Unlike the listings, this counts only conditions for this exact supplier, not those
            // with representada_id 0. The result is true only when the query yields 1.
            return MobileBD.bd.database.ExecuteScalar<int>(@"SELECT 1
                                   FROM pedidos_condicaopagamento
                                  WHERE empresa_id = ?
                                    AND representada_id = ?
                                    AND excluido = 0
                                  LIMIT 1", _empresaId, representadaId) == 1;
        }
    }
}
