/*
 * Adds up the Quantidade of every item; an empty sequence gives 0.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos
{
    public static class IEnumerableIItemPedidoSomarQuantidadeDosItens
    {
        public static decimal SomarQuantidadeDosItens(this IEnumerable<IItemPedido> itens) =>
            itens.Sum(qtde => qtde.Quantidade);
    }
}
