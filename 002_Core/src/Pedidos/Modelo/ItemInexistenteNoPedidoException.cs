/*
 * Exception whose message is supplied by the caller and passed unchanged to the base Exception.
 */
using System;

namespace Core.Pedidos.Modelo
{
    public class ItemInexistenteNoPedidoException : Exception
    {
        public ItemInexistenteNoPedidoException(string mensagem) : base(mensagem)
        {
        }
    }
}
