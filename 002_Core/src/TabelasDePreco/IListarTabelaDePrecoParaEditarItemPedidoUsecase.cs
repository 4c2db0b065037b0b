/*
 * Contract listing price tables for editing an order item; tabelaPrecoID defaults to 0.
 */
using System.Collections.Generic;

namespace Core.TabelasDePreco
{
    public interface IListarTabelaDePrecoParaEditarItemPedidoUsecase
    {
        List<ITabelaPreco> Executar(int clienteID, int representadaID, int tabelaPrecoID = 0);
    }
}
