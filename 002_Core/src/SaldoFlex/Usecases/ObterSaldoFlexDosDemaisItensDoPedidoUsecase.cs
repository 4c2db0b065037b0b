/*
 * Flex of an order without one item: the order total minus that item's total.
 */
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.ItemPedido;

namespace Core.SaldoFlex.Usecases
{
    public static class ObterSaldoFlexDosDemaisItensDoPedidoUsecase
    {
        public static decimal Executar(IPedido pedido, IItemPedido itemIgnorado)
        {
            // With no order total the result is 0, whatever the item holds.
            if (!pedido.TotalSaldoFlex.HasValue)
            {
                return 0;
            }

            // E.g. total -40 and item -15 give -25; a null item total counts as 0.
            return pedido.TotalSaldoFlex.Value - itemIgnorado.TotalSaldoFlex.GetValueOrDefault();
        }
        
        public static decimal Executar(ModeloPedido pedido, ModeloItemPedido itemIgnorado)
        {
            return pedido.TotalSaldoFlex - pedido.SaldoFlexDoItem(itemIgnorado);
        }
    }
}
