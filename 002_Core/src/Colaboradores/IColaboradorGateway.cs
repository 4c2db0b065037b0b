/*
 * Reads colaboradores: all, by search text, by one ID or by a set of IDs, plus the
 * BloquearClientes flag alone for one colaborador.
 */
using System.Collections.Generic;

namespace Core.Colaboradores
{
    public interface IColaboradorGateway
    {
        IEnumerable<IColaborador> Buscar();
        IEnumerable<IColaborador> Buscar(string pesquisa);
        bool ObterCampoBloquearClientes(int colaboradorId);
        IColaborador BuscarPorId(int idColaborador);
        IEnumerable<IColaborador> FiltrarPorIds(IEnumerable<int> colaboradoresIds);
    }
}
