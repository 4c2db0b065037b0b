/*
 * Loads an order by ID and returns the duplicate that order builds.
 */
namespace Core.Pedidos.Criacao
{
    public static class DuplicarPedidoUsecase
    {
        public static Pedido Executar(int pedidoId)
        {
            return PedidoService.ObterPedido(pedidoId).DuplicarPedido();
        }
    }
}
