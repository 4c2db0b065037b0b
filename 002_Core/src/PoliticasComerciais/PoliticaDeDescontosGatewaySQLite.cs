/*
 * Reads discount policies and their rules from the local SQLite tables and turns them into
 * PoliticaDeDescontoStruct and RegraDeDescontoStruct values. Each query on the policy table here
 * keeps only rows with promocao = 0 and destaque = 0. The lookups by a list of ids or a single id
 * run one policy query and then one rule query per policy. The order lookup instead uses a single
 * join and groups the rows itself. Each rule is linked to its parent policy and gets a Filtro
 * parsed from its filter JSON with that policy's representada id.
 */
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Exceptions;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Filtros;
using Core.PoliticasComerciais.Gateway;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais {
    public class PoliticaDeDescontosGatewaySQLite : IPoliticaDeDescontosGateway {
        /// <summary>
        /// Returns the policies with the given ids keyed by id, each with its rules loaded. Ids
        /// that match no row, or that match a promotion or highlight policy, are simply absent from
        /// the result.
        /// </summary>
        public Dictionary<int, PoliticaDeDescontoStruct> ObterTodasAsPoliticasDeDescontos(List<int> politicasId) {
            // The empty check returns before the database is touched, so an empty "in ()" list is
            // never built.
            if (politicasId.Count <= 0) {
                return new Dictionary<int, PoliticaDeDescontoStruct>();
            }

            // For example, [3, 7] becomes "3, 7", giving "id in (3, 7)" in the query.
            var idsEmString = String.Join(", ", politicasId);

            var sqlString = $"SELECT * FROM politicas_comerciais_politica WHERE id in ({idsEmString}) AND promocao = 0 AND destaque = 0 ";

            var politicasDeDescontosNoBanco = MobileBD.bd.database.Query<Politica>(sqlString);

            var dicionarioDePoliticasDeDescontos = new Dictionary<int, PoliticaDeDescontoStruct>();

            foreach (var politicaDeDesconto in politicasDeDescontosNoBanco) {
                // Each policy triggers its own rule query through CriarPoliticaDeDescontoStruct,
                // so n policies cost n + 1 queries.
                dicionarioDePoliticasDeDescontos[politicaDeDesconto.ID] = CriarPoliticaDeDescontoStruct(politicaDeDesconto);
            }

            return dicionarioDePoliticasDeDescontos;
        }

        /// <summary>
        /// Loads the policies listed on the order with one joined query and returns them in the
        /// order of pedido.PoliticaPedido. An empty list on the order returns an empty list without
        /// querying.
        /// </summary>
        public List<PoliticaDeDescontoStruct> ObterPoliticasAssociadasAoPedido(IPedido pedido) {
            var politicasIds = pedido.PoliticaPedido;

            if (politicasIds.Count <= 0) {
                return new List<PoliticaDeDescontoStruct>();
            }

            var idsEmString = String.Join(", ", politicasIds);

            // The LEFT OUTER JOIN yields one row per rule, repeating the policy columns on each. A
            // policy with no rules comes back as one row with null rule columns, so it is not
            // lost. The aliases match the Column names on PoliticaDesnormalizada.
            var sqlString = $@"
                SELECT 
                    p.id AS politica_id, p.nome, p.data_inicial, p.data_final, p.empresa_id, p.representada_id, p.excluido AS politica_excluida, 
                    p.data_criacao, p.ativo, p.ordem, p.ultima_alteracao, r.id AS regra_id, r.escopo, r.tipo_desconto, r.editavel, r.filtro_json, 
                    r.escalonamento_json, r.aplicavel_a_promocoes, r.movimenta_saldo_flex
                FROM
                    politicas_comerciais_politica AS p 
                LEFT OUTER JOIN
                    politicas_comerciais_regra AS r 
                ON 
                    r.politica_id = p.id 
                WHERE p.id in ({idsEmString}) AND p.promocao = 0 AND p.destaque = 0 ";

            var politicasDesnormalizadasDoBanco = MobileBD.bd.database.Query<PoliticaDesnormalizada>(sqlString);

            var dicionarioDePoliticasDeDescontos = new Dictionary<int, PoliticaDeDescontoStruct>();
            // Rules are added to whichever struct was created last, not to one looked up by
            // PoliticaId, so the rows of each policy must come one after another.
            PoliticaDeDescontoStruct politica = new PoliticaDeDescontoStruct();
            foreach (var politicaDesnormalizadaDoBanco in politicasDesnormalizadasDoBanco) {
                // The first row of a policy creates its struct; later rows of the same policy only
                // add rules to it.
                if (!dicionarioDePoliticasDeDescontos.ContainsKey(politicaDesnormalizadaDoBanco.PoliticaId)) {
                    politica = new PoliticaDeDescontoStruct {
                        PoliticaId = politicaDesnormalizadaDoBanco.PoliticaId,
                        Ativo = politicaDesnormalizadaDoBanco.Ativo,
                        ContaId = politicaDesnormalizadaDoBanco.EmpresaID,
                        DataFinal = politicaDesnormalizadaDoBanco.DataFinal,
                        DataInicial = politicaDesnormalizadaDoBanco.DataInicial,
                        Excluido = politicaDesnormalizadaDoBanco.PoliticaExcluida,
                        Nome = politicaDesnormalizadaDoBanco.Nome,
                        Ordem = politicaDesnormalizadaDoBanco.Ordem,
                        Regras = new List<RegraDeDescontoStruct>(),
                        RepresentadaId = politicaDesnormalizadaDoBanco.RepresentadaID,
                        UltimaAlteracao = politicaDesnormalizadaDoBanco.UltimaAltercao,
                    };
                    dicionarioDePoliticasDeDescontos[politica.PoliticaId] = politica;
                }

                // A policy with no rules comes back with a null escalonamento_json. That row only
                // registers the policy and adds no rule.
                if (politicaDesnormalizadaDoBanco.EscalonamentoJson == null) {
                    continue;
                }
                // The maximum and suggested discounts come from the rule's escalonamento JSON, not
                // from table columns.
                var escalonamentoPolitica = JsonConvert.DeserializeObject<EscalonamentoPolitica>(politicaDesnormalizadaDoBanco.EscalonamentoJson);
                // The filter is parsed with the parent policy's RepresentadaId.
                Filtro filtro = ParseFiltro.ParseJsonToFiltro(politicaDesnormalizadaDoBanco.FiltroJson, politica.RepresentadaId);

                politica.Regras.Add(new RegraDeDescontoStruct {
                    Politica = politica,
                    AplicavelAPromocoes = politicaDesnormalizadaDoBanco.AplicavelAPromocoes,
                    MovimentaSaldoFlex = politicaDesnormalizadaDoBanco.MovimentaSaldoFlex,
                    ContaId = politicaDesnormalizadaDoBanco.EmpresaID,
                    DescontoMaximo = escalonamentoPolitica.DescontoMaximo,
                    DescontoSugerido = escalonamentoPolitica.DescontoSugerido,
                    Editavel = politicaDesnormalizadaDoBanco.Editavel,
                    Filtro = filtro,
                    FiltroJson = politicaDesnormalizadaDoBanco.FiltroJson,
                    PoliticaId = politica.PoliticaId,
                    RegraId = politicaDesnormalizadaDoBanco.RegraId,
                });
            }

            List<PoliticaDeDescontoStruct> politicasDeDescontoSalvas = new List<PoliticaDeDescontoStruct>();

            // Walks the requested ids rather than the dictionary, so the result follows the
            // order's own sequence. An id listed twice yields the same policy twice.
            foreach (int politicaId in politicasIds) {
                if (!dicionarioDePoliticasDeDescontos.ContainsKey(politicaId)) {
                    // An id with no matching row, or one whose policy is a promotion or highlight,
                    // is logged and skipped rather than thrown, so the remaining policies are
                    // still returned.
                    DevLogGateway.LogarErro(new FalhaInesperadaException($"Falha ao salvar o pedido {pedido.ID} com a política {politicaId} que não existe"));
                } else {
                    politicasDeDescontoSalvas.Add(dicionarioDePoliticasDeDescontos[politicaId]);
                }
            }

            return politicasDeDescontoSalvas;
        }

        /// <summary>
        /// Returns the ids of policies usable today for the logged-in company and the given
        /// representada, sorted by ordem. A policy qualifies when it is active, not deleted,
        /// neither promotion nor highlight, and today falls inside its date range.
        /// </summary>
        public List<int> ObterIdsDasPoliticasDeDescontoVigentes(int representadaId) {

            // These values fill the ? placeholders in order: company, representada, date.
            // DateTime.Now.Date drops the time of day, and BETWEEN includes both ends of the
            // range.
            var parametros = new List<object> {
                    Sessao.sessao.EmpresaLogada.ID,
                    representadaId,
                    DateTime.Now.Date
                };

            var sqlString = $@"SELECT id 
                    FROM politicas_comerciais_politica 
                    WHERE promocao = 0 
                        AND destaque = 0 
                        AND ativo = 1 
                        AND empresa_id = ? 
                        AND representada_id = ?
                        AND excluido = 0
                        AND ? BETWEEN data_inicial AND data_final
                        ORDER BY ordem";

            return MobileBD.bd.database.QueryScalars<int>(sqlString, parametros.ToArray());
        }

        /// <summary>
        /// Copies a policy row into a struct, then fills its rules with a separate query by policy
        /// id.
        /// </summary>
        private static PoliticaDeDescontoStruct CriarPoliticaDeDescontoStruct(Politica politicaDeDescontoDoBd) {

            var politica = new PoliticaDeDescontoStruct {
                Ativo = politicaDeDescontoDoBd.Ativo,
                ContaId = politicaDeDescontoDoBd.EmpresaID,
                DataFinal = politicaDeDescontoDoBd.DataFinal,
                DataInicial = politicaDeDescontoDoBd.DataInicial,
                Excluido = politicaDeDescontoDoBd.Excluido,
                Nome = politicaDeDescontoDoBd.Nome,
                Ordem = politicaDeDescontoDoBd.Ordem,
                PoliticaId = politicaDeDescontoDoBd.ID,
                Regras = new List<RegraDeDescontoStruct>(),
                RepresentadaId = politicaDeDescontoDoBd.RepresentadaID,
                UltimaAlteracao = politicaDeDescontoDoBd.UltimaAlteracao,
            };

            politica.Regras.AddRange(ObterRegrasPorPoliticaId(politicaDeDescontoDoBd.ID, politica));

            return politica;
        }

        /// <summary>
        /// Maps every rule row of one policy to a RegraDeDescontoStruct linked to the given parent.
        /// Discount limits come from the row's EscalonamentoPolitica, and the filter is parsed with
        /// the parent's RepresentadaId. A policy with no rules yields an empty list.
        /// </summary>
        private static IEnumerable<RegraDeDescontoStruct> ObterRegrasPorPoliticaId(int politicaId, PoliticaDeDescontoStruct politica) {
            var regrasDePoliticas = new List<RegraDeDescontoStruct>();
            var sqlString = "SELECT * FROM politicas_comerciais_regra WHERE politica_id = ?";

            var regrasDaPoliticaNoBanco = MobileBD.bd.database.Query<Regra>(sqlString, politicaId);

            foreach (Regra regraDePoliticaNoBanco in regrasDaPoliticaNoBanco) {
                RegraDeDescontoStruct regra = new RegraDeDescontoStruct {
                    Politica = politica,
                    AplicavelAPromocoes = regraDePoliticaNoBanco.AplicavelAPromocoes,
                    MovimentaSaldoFlex = regraDePoliticaNoBanco.MovimentaSaldoFlex,
                    ContaId = regraDePoliticaNoBanco.EmpresaID,
                    DescontoMaximo = regraDePoliticaNoBanco.EscalonamentoPolitica.DescontoMaximo,
                    DescontoSugerido = regraDePoliticaNoBanco.EscalonamentoPolitica.DescontoSugerido,
                    Editavel = regraDePoliticaNoBanco.Editavel,
                    Filtro = ParseFiltro.ParseJsonToFiltro(regraDePoliticaNoBanco.FiltroJson, politica.RepresentadaId),
                    FiltroJson = regraDePoliticaNoBanco.FiltroJson,
                    PoliticaId = regraDePoliticaNoBanco.PoliticaID,
                    RegraId = regraDePoliticaNoBanco.ID,
                };
                regrasDePoliticas.Add(regra);
            }
            return regrasDePoliticas;
        }

        /// <summary>
        /// Flattens the rules of the given policies into one dictionary keyed by rule id. It goes
        /// through ObterTodasAsPoliticasDeDescontos, so rules of promotion or highlight policies
        /// are left out. Empty input returns an empty dictionary.
        /// </summary>
        public Dictionary<int, RegraDeDescontoStruct> ObterTodasAsRegrasDeDescontosPorPoliticaId(List<int> politicasId) {
            var dicionarioDeRegrasDeDescontosPorId = new Dictionary<int, RegraDeDescontoStruct>();
            if (politicasId.Count <= 0) {
                return dicionarioDeRegrasDeDescontosPorId;
            }

            var dicionarioDePoliticasDeDescontos = ObterTodasAsPoliticasDeDescontos(politicasId);

            foreach (KeyValuePair<int, PoliticaDeDescontoStruct> politicaDeDesconto in dicionarioDePoliticasDeDescontos) {
                foreach (RegraDeDescontoStruct regraDeDesconto in politicaDeDesconto.Value.Regras) {
                    // Indexer assignment, not Add, so a repeated rule id keeps the last rule seen
                    // instead of throwing.
                    dicionarioDeRegrasDeDescontosPorId[regraDeDesconto.RegraId] = regraDeDesconto;
                }
            }
            return dicionarioDeRegrasDeDescontosPorId;
        }

        /**
         * Pega a regra de desconto pelo id da regra
         */
        public RegraDeDescontoStruct ObterRegraDeDescontoPorId(int regraId) {
            var sqlString = "SELECT * FROM politicas_comerciais_regra WHERE id = ?";
            // regraDoBanco is null when no rule has this id, and the method then returns null.
            Regra regraDoBanco = MobileBD.bd.database.Query<Regra>(sqlString, regraId)?.FirstOrDefault();
            if (regraDoBanco != null) {
                // The rule row only supplies its policy id. The returned rule is the copy rebuilt
                // inside the full policy, so its Politica carries the sibling rules too.
                return ObterPoliticaDeDescontoPorId(regraDoBanco.PoliticaID).Regras.FirstOrDefault(regra => regra.RegraId.Equals(regraId));
            }
            return null;
        }

        /**
         * Pega a política de desconto pelo id da política
         */
        public PoliticaDeDescontoStruct ObterPoliticaDeDescontoPorId(int politicaId) {
            var sqlString = "SELECT * FROM politicas_comerciais_politica WHERE id = ? and promocao = 0 and destaque = 0 ";
            // ElementAt(0) throws ArgumentOutOfRangeException when the id matches no row or
            // matches a promotion or highlight policy. Callers therefore get an exception, not
            // null, and this reaches ObterRegraDeDescontoPorId as well.
            var politicaDoBanco = MobileBD.bd.database.Query<Politica>(sqlString, politicaId).ElementAt(0);

            var politica = new PoliticaDeDescontoStruct {
                Ativo = politicaDoBanco.Ativo,
                ContaId = politicaDoBanco.EmpresaID,
                DataFinal = politicaDoBanco.DataFinal,
                DataInicial = politicaDoBanco.DataInicial,
                Excluido = politicaDoBanco.Excluido,
                Nome = politicaDoBanco.Nome,
                Ordem = politicaDoBanco.Ordem,
                PoliticaId = politicaDoBanco.ID,
                Regras = new List<RegraDeDescontoStruct>(),
                RepresentadaId = politicaDoBanco.RepresentadaID,
                UltimaAlteracao = politicaDoBanco.UltimaAlteracao,
            };

            // This builds the same struct as CriarPoliticaDeDescontoStruct, with the rules loaded
            // by a second query.
            politica.Regras.AddRange(ObterRegrasPorPoliticaId(politicaId, politica));
            return politica;
        }

        /// <summary>
        /// Row shape of the joined query in ObterPoliticasAssociadasAoPedido. Each Column name
        /// matches an alias or column in that SELECT, and the rule fields are empty on the row of a
        /// policy with no rules.
        /// </summary>
        private class PoliticaDesnormalizada {
            [Column("politica_id")]
            public int PoliticaId { get; set; }
            [Column("nome")]
            public string Nome { get; set; }
            [Column("data_inicial")]
            public DateTime DataInicial { get; set; }
            [Column("data_final")]
            public DateTime DataFinal { get; set; }
            [Column("empresa_id")]
            public int EmpresaID { get; set; }
            [Column("representada_id")]
            public int RepresentadaID { get; set; }
            [Column("politica_excluida")]
            public bool PoliticaExcluida { get; set; }
            [Column("data_criacao")]
            public DateTime DataCriacao { get; set; }
            [Column("ativo")]
            public bool Ativo { get; set; }
            [Column("ordem")]
            public int Ordem { get; set; }
            [Column("ultima_alteracao")]
            public DateTime UltimaAltercao { get; set; }
            [Column("regra_id")]
            public int RegraId { get; set; }
            [Column("editavel")]
            public bool Editavel { get; set; }
            [Column("filtro_json")]
            public string FiltroJson { get; set; }
            [Column("escalonamento_json")]
            public string EscalonamentoJson { get; set; }
            [Column("aplicavel_a_promocoes")]
            public bool AplicavelAPromocoes { get; set; }
            [Column("movimenta_saldo_flex")]
            public bool MovimentaSaldoFlex { get; set; }
        }
    }
}
