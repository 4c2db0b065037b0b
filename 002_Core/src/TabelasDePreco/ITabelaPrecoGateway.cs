/*
 * Price table queries within one representada for the active tables, all tables or a chosen id
 * list, plus a lookup by table id alone.
 */
using System.Collections.Generic;
using Core.Produtos;
using Core.Representadas;

namespace Core.TabelasDePreco
{
    public interface ITabelaPrecoGateway
    {
        IEnumerable<ITabelaPreco> BuscarAtivas(int representadaID);

        IEnumerable<ITabelaPreco> BuscarTodasAsTabelas(int representadaId);

        ITabelaPreco ObterPorID(int ID);

        IEnumerable<ITabelaPreco> BuscarTabelasDePrecoPorListaDeIds(int representadaId, IEnumerable<int> ids);
    }
}
