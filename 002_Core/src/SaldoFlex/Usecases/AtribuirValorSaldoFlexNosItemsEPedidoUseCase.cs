/*
 * Writes freshly computed flex totals onto each item and then onto the order, but only when the
 * creator has flex access.
 */
using Core.Pedidos;
using Core.Pedidos.Calculos;

namespace Core.SaldoFlex.Usecases
{
    public static class AtribuirValorSaldoFlexNosItemsEPedidoUseCase
    {
        public static void Executar(IPedido pedido)
        {
            if (!PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(pedido))
            {
                // Without access the existing totals stay untouched.
                return;
            }

            foreach (var itemPedido in pedido.Itens)
            {
                var totalSaldoFlex = ObterTotalSaldoFlexNoItem.Executar(itemPedido);
                itemPedido.TotalSaldoFlex = totalSaldoFlex;
            }

            // Runs after the loop, so it sees the item totals just assigned.
            pedido.TotalSaldoFlex = ObterTotalSaldoFlexNoPedidoUseCase.Executar(pedido);
        }
    }
}
