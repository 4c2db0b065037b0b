/*
 * Numeric order status, using the same codes 0, 1 and 2 as the PedidoStatus strings.
 */
namespace Core.Pedidos
{
    public enum StatusDoPedido
    {
        Cancelado = 0,
        Orcamento = 1,
        Concluido = 2
    }
}
