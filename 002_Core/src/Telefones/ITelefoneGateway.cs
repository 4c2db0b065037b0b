/*
 * Contract returning a client's phone numbers as strings.
 */
using System.Collections.Generic;

namespace Core.Telefones
{
    public interface ITelefoneGateway
    {
        List<string> ObterTelefonesPorClienteId(int clienteId);
    }
}
