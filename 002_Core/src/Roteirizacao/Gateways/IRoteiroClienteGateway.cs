/*
 * Contract returning a route's RoteiroCliente entries, limited to the given client ids.
 */
using System.Collections.Generic;

namespace Core.Roteirizacao.Gateways
{
    public interface IRoteiroClienteGateway
    {
        List<RoteiroCliente> ObterClientesDoRoteiro(int roteiroId, List<int> clienteIds);
    }
}
