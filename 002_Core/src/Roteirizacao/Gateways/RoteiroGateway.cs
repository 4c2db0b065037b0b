/*
 * Looks up routes in SQLite by ID or by recurrence. It also returns the active, non-deleted routes
 * of a company, passed through FiltrarPorResponsavel with the given collaborator IDs.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores;
using Core.Infraestrutura.Database;
using SQLite;

namespace Core.Roteirizacao.Gateways
{
    public static class RoteiroGatewayFactory
    {
        public static IRoteiroGateway Make()
        {
            return new RoteiroGatewaySQLite();
        }
    }

    public partial class RoteiroGatewaySQLite : Gateway<Roteiro>, IRoteiroGateway
    {
        public Roteiro ObterPorId(int roteiroId)
        {
            return Obter(r => r.ID == roteiroId);
        }

        public Roteiro ObterPorIdDaRecorrencia(int recorrenciaId)
        {
            return Obter(r => r.RecorrenciaId == recorrenciaId);
        }

        public List<Roteiro> ObterAtivosPorColaboradores(List<int> colaboradoresIds, int empresaId)
        {
			// The company, active and not-deleted conditions are applied inside the query before
			// FiltrarPorResponsavel receives it, and ToList then runs the combined query.
			return FiltrarPorResponsavel(Filtrar(query => query.Where(rc => rc.EmpresaId == empresaId && 
				                                                            rc.Ativo == true && 
			                                                                rc.Excluido == false)), colaboradoresIds).ToList();
        }
    }
}
