/*
 * Delegate that returns an order's items from its id, so a loader can be passed around.
 */
using System.Collections.Generic;

namespace Core.Pedidos
{
    public delegate IEnumerable<IItemPedido> ObterItensDoPedido(int pedidoID);
}
