/*
 * Reads the category links recorded for one client under one representada.
 */
using System.Collections.Generic;

namespace Core.Categorias
{
    public interface ICategoriaClienteGateway
    {
        IEnumerable<ICategoriaCliente> BuscarVinculosDeCategoriaPorCliente(int clienteID, int representadaID);
    }
}
