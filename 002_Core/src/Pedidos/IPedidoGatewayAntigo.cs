/*
 * Loads the concrete Pedido class by id, rather than the IPedido that IPedidoGateway returns.
 */
namespace Core.Pedidos
{
    public interface IPedidoGatewayAntigo
    {
        Pedido Obter(int id);
    }
}
