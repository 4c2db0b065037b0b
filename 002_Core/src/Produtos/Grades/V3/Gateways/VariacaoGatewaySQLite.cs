/*
 * Reads variations belonging to one company (empresa) and one representada, both fixed when the
 * object is built. Obter() returns every non-excluded variation in ordem order. Obter(ids) limits
 * the result to the given ids and keeps the ordem order, but has no excluido condition.
 */
using System.Collections.Generic;
using Core.Infraestrutura.Database;

namespace Core.Produtos.Grades.V3.Gateways
{
    public class VariacaoGatewaySQLite : IVariacaoGateway
    {
        /// <summary>
        /// These two ids are spliced into every query, so one instance always serves a single
        /// empresa/representada pair.
        /// </summary>
        private readonly int _empresaId;
        private readonly int _representadaId;
        
        public VariacaoGatewaySQLite(int empresaId, int representadaId)
        {
            _empresaId = empresaId;
            _representadaId = representadaId;
        }

        public IEnumerable<Variacao> Obter()
        {
            var sqlQuery = $@"
                SELECT variacao.*
                FROM representadas_variacao variacao 
                WHERE variacao.empresa_id = {_empresaId}
                AND variacao.representada_id = {_representadaId}
                AND variacao.excluido = false
                ORDER BY variacao.ordem
                ";
            
            return MobileBD.bd.database.Query<Variacao>(sqlQuery);
        }
        
        public IEnumerable<Variacao> Obter(List<int> variacaoIds)
        {
            // Example: [4, 9] becomes "and variacao.id in (4, 9)".
            var idsSeparadosPorVirgula = string.Join(", ", variacaoIds);
            var sqlQuery = $@"
                SELECT variacao.* 
                FROM representadas_variacao variacao 
                WHERE variacao.empresa_id = {_empresaId}
                AND variacao.representada_id = {_representadaId}
                and variacao.id in ({idsSeparadosPorVirgula})
                ORDER BY variacao.ordem
                ";

            return MobileBD.bd.database.Query<Variacao>(sqlQuery);
        }
    }
}
