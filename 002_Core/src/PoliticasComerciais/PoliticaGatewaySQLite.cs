/*
 * Queries policies from the local SQLite tables with optional filters, then attaches their rules
 * in a second query. The constructor keeps only the date part of the reference date, which the
 * active filter compares with each policy's date range. ConsultarPoliticas builds the SQL and the
 * parameter list together. BuscarRegrasDasPoliticas then indexes the loaded policies by id and
 * adds each matching rule row to its policy's Regras list in place.
 */
using Core.Infraestrutura.Database;
using Core.PoliticasComerciais.DescontosEmLote;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais {
    public class PoliticaGatewaySQLite : IPoliticaGateway {
        private readonly DateTime dataDeReferencia;

        public PoliticaGatewaySQLite(DateTime dataDeReferencia) {
            this.dataDeReferencia = dataDeReferencia.Date;
        }

        /// <summary>
        /// Every filter adds an AND clause, so flags combine: destaque and promocao both true
        /// returns only policies that have both. Deleted policies are always left out, and the
        /// active filter checks dates only, not the ativo column.
        /// </summary>
        public IEnumerable<IPolitica> ConsultarPoliticas(
            bool apenasEmDestaque = false,
            bool apenasEmPromocao = false,
            bool apenasAtivas = false,
            int? representadaID = null
        ) {
            var sqlString = "SELECT * FROM politicas_comerciais_politica WHERE excluido = 0";

            var parametros = new List<object>();

            // Parameters are appended in the same order as their ? placeholders, so the
            // representada value comes before the date.
            if (representadaID.HasValue) {
                sqlString += " AND representada_id = ?";
                parametros.Add(representadaID.GetValueOrDefault());
            }

            if (apenasAtivas) {
                sqlString += " AND ? BETWEEN data_inicial and data_final";
                parametros.Add(dataDeReferencia);
            }

            if (apenasEmDestaque) {
                sqlString += " AND destaque == 1";
            }

            if (apenasEmPromocao) {
                sqlString += " AND promocao == 1";
            }

            var politicasDoBanco = MobileBD.bd.database.Query<Politica>(sqlString, parametros.ToArray());

            BuscarRegrasDasPoliticas(politicasDoBanco);

            return politicasDoBanco;
        }

        private static Dictionary<int, IPolitica> CriarDicionarioDePoliticasPorId(List<Politica> politicasDoBanco) {
            Dictionary<int, IPolitica> politicasPorId = new Dictionary<int, IPolitica>();

            foreach (var politicaDoBanco in politicasDoBanco) {
                // Add throws if two rows share an id.
                politicasPorId.Add(politicaDoBanco.ID, politicaDoBanco);
            }

            return politicasPorId;
        }

        private static void BuscarRegrasDasPoliticas(List<Politica> politicasDoBanco) {
            Dictionary<int, IPolitica> politicasPorId = CriarDicionarioDePoliticasPorId(politicasDoBanco);
            string ids = string.Join(",", politicasPorId.Keys.Select(x => x.ToString()).ToList());

            var sqlString = "SELECT * FROM politicas_comerciais_regra WHERE politica_id IN (" + ids + ")";
            var regrasDoBanco = MobileBD.bd.database.Query<Regra>(sqlString);

            foreach (Regra regraDoBanco in regrasDoBanco) {
                // TryGetValue skips any rule whose policy is not in the map.
                if (politicasPorId.TryGetValue(regraDoBanco.PoliticaID, out IPolitica politicaEncontrada)) {
                    politicaEncontrada.Regras.Add(regraDoBanco);
                }
            }
        }
    }
}
