/*
 * Loads an order's items, with a variant that leaves out items whose net price was changed by
 * hand, and saves one item at a time.
 */
using System.Collections.Generic;

namespace Core.Pedidos
{
    public interface IItemPedidoGateway
    {
        List<IItemPedido> BuscarItensDoPedido(int pedidoID);
        List<IItemPedido> BuscarItensExcetoAquelesQueTiveramPrecoLiquidoAlteradoManualmente(int pedidoID);
        void Salvar(IItemPedido item);
    }
}
