using System;
using Core.Pedidos;

namespace Core.Produtos
{
    public class ItemCatalogoAtualizadoEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the catalog item that changed, so handlers receive it without a cast.
        /// </summary>
        public ItemCatalogoAtualizadoEventArgs(ItemCatalogo itemCatalogo)
        {
            ItemCatalogo = itemCatalogo;
        }

        /// <summary>
        /// Whatever was passed in is kept here; it may be null.
        /// </summary>
        public ItemCatalogo ItemCatalogo { get; }

        // Pra podermos escrever passar um ItemCatalogo como se fosse um EventArgs (que é bem mais inconveniente)
        public static implicit operator ItemCatalogoAtualizadoEventArgs(ItemCatalogo itemCatalogo) => new ItemCatalogoAtualizadoEventArgs(itemCatalogo);
    }
}
