/*
 * Raised when no order exists for an id; the message names both the order and account ids.
 */
using System;

namespace Core.Pedidos
{
    public class PedidoInexistenteException : Exception
    {
        public PedidoInexistenteException(int pedidoID, int contaID)
            : base($"Não existe Pedido com ID '{pedidoID}' para EmpresaID '{contaID}'.")
        {
        }
    }
}
