/*
 * Lists a client's titles and condenses them into one StatusTitulosAbertosDoCliente value.
 */
using System.Collections.Generic;

namespace Core.Clientes.Titulos
{
    public interface ITitulosGateway
    {
        IEnumerable<ITituloVencido> ObterTitulos(int clienteID);
        StatusTitulosAbertosDoCliente ConsultarStatusDosTitulosAbertosDoCliente(int clienteId);
    }
}
