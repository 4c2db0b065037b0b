/*
 * Reads colaborador price table links for a representada; ExtrairIDsDasTabelasDePreco turns the
 * list that Buscar returns into table IDs.
 */
using System.Collections.Generic;

namespace Core.Colaboradores
{
    public interface IColaboradorTabelaPrecoGateway
    {
        List<int> BuscarIDsDasTabelasRestringidas(int representadaID);
        List<IColaboradorTabelaPreco> Buscar(int representadaID);
        List<int> ExtrairIDsDasTabelasDePreco(List<IColaboradorTabelaPreco> colaboradorTabelasDePreco);
    }
}
