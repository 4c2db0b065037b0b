/*
 * Lists the tag links attached to one client.
 */
using System.Collections.Generic;

namespace Core.Clientes.TagDeClientes
{
    public interface IVinculoDeTagDeClientesGateway
    {
        List<VinculoDeTagDeClientes> ObterTagsDoCliente(int clienteID);
    }
}
