/*
 * Builds, for every order item, a new list made of its current discounts followed by the increases
 * the user typed. The result is keyed by item ID, in the shape
 * AlterarDescontosEAcrescimosDoPedido.Executar takes. In replace mode, entries that count as
 * increases are first removed from each item's own list.
 */
using System.Collections.Generic;
using System.Linq;
using Core.PoliticasComerciais;

namespace Core.Pedidos.DescontosEAcrescimosEmLote
{
    public static class AplicarAcrescimosDoPedidoUsecase
    {
        public static Dictionary<int, List<decimal>> Executar(
            Pedido pedido, 
            List<decimal> acrescimosInformados,
            bool estaSubstituindo)
        {
            var acrescimos = new Dictionary<int, List<decimal>>();
            
            foreach (var itemPedido in pedido.Itens)
            {
                var acrescimosDoItem = ObterAcrescimos(itemPedido.Descontos, acrescimosInformados, estaSubstituindo);
                
                // Dictionary.Add throws if two items share an ID.
                acrescimos.Add(itemPedido.ID, acrescimosDoItem);
            }
                
            return acrescimos;
        }
        
        private static List<decimal> ObterAcrescimos(List<decimal> descontosDoItem, List<decimal> acrescimosInformados, bool estaSubstituindo)
        {
            if (estaSubstituindo)
            {
                // RemoveAll acts on the item's own Descontos list, so existing increases leave the
                // order item right away, before any result is applied.
                descontosDoItem.RemoveAll(DescontoDePolitica.EhAcrescimo);
            }
                
            // Kept entries come first and typed entries last; the same typed values are appended
            // to every item.
            return descontosDoItem
                .Concat(acrescimosInformados)
                .ToList();
        }
    }
}
