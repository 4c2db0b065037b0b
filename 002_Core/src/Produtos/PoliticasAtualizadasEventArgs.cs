using System;
using Core.Pedidos;

namespace Core.Produtos
{
    /// <summary>
    /// Event arguments that carry the order whose policies changed.
    /// </summary>
    public class PoliticasAtualizadasEventArgs : EventArgs
    {
        public PoliticasAtualizadasEventArgs(IPedido pedido)
        {
            Pedido = pedido;
        }

        /// <summary>
        /// Typed as IPedido, but the implicit conversion below only accepts a concrete Pedido.
        /// </summary>
        public IPedido Pedido { get; }

        // Pra podermos escrever passar um Pedido como se fosse um EventArgs (que é bem mais inconveniente)
        public static implicit operator PoliticasAtualizadasEventArgs(Pedido pedido) => new PoliticasAtualizadasEventArgs(pedido);
    }
}
