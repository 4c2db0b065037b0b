/*
 * Reads a route's client entries from SQLite, optionally narrowed to a list of client IDs. Both
 * filters are combined into one TableQuery, which runs when ToList enumerates it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using SQLite;

namespace Core.Roteirizacao.Gateways
{
    public static class RoteiroClienteGatewayFactory
    {
        public static IRoteiroClienteGateway Make()
        {
            return new RoteiroClienteGatewaySQLite();
        }
    }

    public class RoteiroClienteGatewaySQLite : Gateway<RoteiroCliente>, IRoteiroClienteGateway
    {
        public List<RoteiroCliente> ObterClientesDoRoteiro(int roteiroId, List<int> clienteIds)
        {
	        return FiltrarClientes(Filtrar(query => query.Where(rc => rc.RoteiroId == roteiroId)), clienteIds).ToList();
        }

        private static TableQuery<RoteiroCliente> FiltrarClientes(TableQuery<RoteiroCliente> query, List<int> clienteIds)
        {
	        // A null list, or one for which None reports no items, applies no client filter, so
	        // every client of the route is returned.
	        if (clienteIds == null || clienteIds.None()) return query;
	        return query.Where(rc => clienteIds.Contains(rc.ClienteId));
        }
    }
}
