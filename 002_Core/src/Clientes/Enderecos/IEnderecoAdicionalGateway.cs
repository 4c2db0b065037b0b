/*
 * Lists the additional addresses stored for one client, returned as a List.
 */
using System.Collections.Generic;
using Core.Contatos;

namespace Core.Clientes.Enderecos
{
    public interface IEnderecoAdicionalGateway
    {
        List<EnderecoAdicional> ObterEnderecosAdicionaisPorClienteId(int clienteId);
    }
}
