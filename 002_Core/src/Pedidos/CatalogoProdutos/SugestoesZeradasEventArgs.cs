/*
 * Event data carrying one catalog item; the implicit conversion lets an ItemCatalogo be passed
 * directly wherever these arguments are expected.
 */
using System;

namespace Core.Pedidos.CatalogoProdutos
{
    public class SugestoesZeradasEventArgs : EventArgs
    {
        public ItemCatalogo ItemCatalogo { get; }

        public SugestoesZeradasEventArgs(ItemCatalogo itemCatalogo)
        {
            ItemCatalogo = itemCatalogo;
        }

        public static implicit operator SugestoesZeradasEventArgs(ItemCatalogo itemCatalogo) => new SugestoesZeradasEventArgs(itemCatalogo);
    }
}
