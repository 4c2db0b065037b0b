/*
 * Gives a newly added order item a position number (Ordem), unless it already has one. When the
 * catalog dictionary holds an entry for the same product with an order set, that number is reused.
 * Otherwise the result is one above the highest order found among the order's items and the
 * catalog entries. Any exception is logged through DevLogGateway and swallowed, which leaves Ordem
 * as it was.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Utils;

namespace Core.Pedidos
{
    public class AtribuirOrdemAoItemPedidoUsecase
    {
        public void Executar(List<ItemPedido> itensDoPedido, ConcurrentDictionary<int, ItemCatalogo> itensDoCatalogo, ItemPedido itemAdicionado)
        {
            try
            {
                if (itemAdicionado.Ordem != null)
                    return;

                var ordem = ObterOrdem(itensDoPedido, itensDoCatalogo, itemAdicionado.ProdutoID);
                itemAdicionado.Ordem = ordem;
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(exception);
            }
        }

        /// <summary>
        /// Null orders count as 0. Example: order items with 3, null and 5 and a catalog maximum of
        /// 4 give Math.Max(5, 4) + 1 = 6. When both collections are empty the result is 1.
        /// </summary>
        private int ObterOrdem(List<ItemPedido> itensDoPedido, ConcurrentDictionary<int, ItemCatalogo> itensDoCatalogo, int produtoID)
        {
            if (itensDoCatalogo.ContainsKey(produtoID))
            {
                // A catalog entry for the product with a null order does not return here; it falls
                // through to the max-plus-one calculation.
                if (itensDoCatalogo[produtoID].ItemPedido.Ordem != null)
                {
                    return itensDoCatalogo[produtoID].ItemPedido.Ordem.Value;
                }
            }
            
            var maiorOrdemItensDoPedido = itensDoPedido.Any() ? itensDoPedido.Max(x => x.Ordem ?? 0) : 0;
            var maiorOrdemItensDoCatalogo = itensDoCatalogo.Any() ? itensDoCatalogo.Max(x => x.Value.ItemPedido.Ordem ?? 0) : 0;

            return Math.Max(maiorOrdemItensDoPedido, maiorOrdemItensDoCatalogo) + 1;
        }
    }
}
