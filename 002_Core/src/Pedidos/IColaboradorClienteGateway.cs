/*
 * Maps access between collaborators and customers in both directions, and checks whether one
 * collaborator can access one customer.
 */
using System.Collections.Generic;

namespace Core.Pedidos
{
    public interface IColaboradorClienteGateway
    {
        IEnumerable<int> ObterIdsDosColaboradoresComAcessoAoCliente(int clienteID);
        List<int> ObterIdsDosClientesDoColaborador(int colaboradorId);
        bool PossuiAcesso(int colaboradorId, int clienteId);
    }
}
