/*
 * Immutable order data for a completed agenda entry, with a content comparison that accepts nulls.
 */
using System;
using Core.Pedidos;


namespace Core.Agenda.UI
{
    public sealed class ItemRealizadoPedidoViewState
    {
        public ItemRealizadoPedidoViewState(int Id, StatusDoPedido status, int numero)
        {
            this.Id = Id;
            this.Status = status;
            this.Numero = numero;
        }

        public int Id { get; }
        public StatusDoPedido Status { get; }
        public int Numero { get; }
        
        public static Boolean SaoConteudosEquivalentes(ItemRealizadoPedidoViewState item, ItemRealizadoPedidoViewState outroItem)
        {
            // Two nulls count as equal and a null against a non-null counts as different, so the
            // field comparison at the end runs only when both are present.
            if (item == null && outroItem == null)
            {
                return true;
            }
            
            if (item == null && outroItem != null)
            {
                return false;
            }
            
            if (item != null && outroItem == null)
            {
                return false;
            }
            
            return item.Id == outroItem.Id && item.Status == outroItem.Status && item.Numero == outroItem.Numero;
        }
    }
}
