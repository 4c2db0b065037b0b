/*
 * Treats two ItemPedido instances as equal when their ID values match, so hash sets and Distinct
 * collapse order items that share an ID.
 */
using System.Collections.Generic;

namespace Core.Pedidos
{
    public class ItemPedidoComparer : IEqualityComparer<ItemPedido>
    {
        public bool Equals(ItemPedido item1, ItemPedido item2)
        {
            return item1.ID == item2.ID;
        }

        public int GetHashCode(ItemPedido item)
        {
            return item.ID.GetHashCode();
        }
    }
}
