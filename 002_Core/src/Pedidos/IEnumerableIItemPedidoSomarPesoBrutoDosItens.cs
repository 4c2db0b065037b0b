/*
 * Sums each item's gross weight times its quantity. A missing product or gross weight counts as 0.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos
{
    public static class IEnumerableIItemPedidoSomarPesoBrutoDosItens
    {
        public static decimal SomarPesoBrutoDosItens(this IEnumerable<IItemPedido> @this) =>
            @this.Sum(item => ObterPesoBrutoDoPedido(item) * item.Quantidade);

        private static decimal ObterPesoBrutoDoPedido(IItemPedido item)
        {
            // Example: PesoBruto 2.5 with Quantidade 4 adds 10. An item without a product adds 0.
            return item?.Produto?.PesoBruto ?? 0;
        }
    }
}
