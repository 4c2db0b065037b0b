/*
 * Fetches the consolidated discount rules of one order item: either all of them, or only those
 * that come from commercial policies.
 */
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;

namespace Core.Pedidos
{
    public interface IRegraItemPedidoGateway
    {
        IEnumerable<IRegraItemPedidoConsolidada> BuscarRegraItemPedidoConsolidadaPorItemPedidoID(int itemPedidoId);
        IEnumerable<IRegraItemPedidoConsolidada> BuscarRegraItemPedidoConsolidadaPoliticaPorItemPedidoID(int itemPedidoId);
    }
}
