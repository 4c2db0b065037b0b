/*
 * Reads a client's price table links under one representada, as table objects, bare IDs or raw
 * link rows, plus a check for a link to the default table.
 */
using System.Collections.Generic;
using Core.TabelasDePreco;

namespace Core.Clientes
{
    public interface IClienteTabelaPrecoGateway
    {
        bool HasVinculoATabelaPadrao(int clienteID, int representadaID);
        List<ITabelaPreco> BuscarTabelasDePreco(int clienteID, int representadaID);
        List<int> BuscarIDsDasTabelasDePreco(int clienteID, int representadaID);
        List<IClienteTabelaPreco> Buscar(int clienteID, int representadaID);
    }
}
