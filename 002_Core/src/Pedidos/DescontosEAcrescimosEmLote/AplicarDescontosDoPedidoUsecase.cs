/*
 * Builds, for every order item, a new list made of its current entries followed by the discounts
 * the user typed, keyed by item ID. In replace mode, entries that count as discounts are first
 * removed from each item's own list. It mirrors AplicarAcrescimosDoPedidoUsecase with the discount
 * predicate.
 */
using System.Collections.Generic;
using System.Linq;
using Core.PoliticasComerciais;

namespace Core.Pedidos.DescontosEAcrescimosEmLote
{
    public static class AplicarDescontosDoPedidoUsecase
    {
        public static Dictionary<int, List<decimal>> Executar(
            Pedido pedido, 
            List<decimal> descontosInformados,
            bool estaSubtituindo)
        {
            var descontos = new Dictionary<int, List<decimal>>();

            foreach (var itemPedido in pedido.Itens)
            {
                var descontosDoItem = ObterDescontos(itemPedido.Descontos, descontosInformados, estaSubtituindo);
                
                // Dictionary.Add throws if two items share an ID.
                descontos.Add(itemPedido.ID, descontosDoItem);
            }
            
            return descontos;
        }
        
        private static List<decimal> ObterDescontos(List<decimal> descontosDoItem, List<decimal> descontosInformados, bool estaSubtituindo)
        {
            if (estaSubtituindo)
            {
                // RemoveAll acts on the item's own Descontos list, so old discounts leave the
                // order item immediately.
                descontosDoItem.RemoveAll(DescontoDePolitica.EhDesconto);
            }
                
            return descontosDoItem
                .Concat(descontosInformados)
                .ToList();
        }
        
    }
}
