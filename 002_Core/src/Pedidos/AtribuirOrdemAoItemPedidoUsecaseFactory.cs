/*
 * Creates a fresh AtribuirOrdemAoItemPedidoUsecase, which holds no state between calls.
 */
namespace Core.Pedidos
{
    public static class AtribuirOrdemAoItemPedidoUsecaseFactory
    {
        public static AtribuirOrdemAoItemPedidoUsecase Make()
        {
            return new AtribuirOrdemAoItemPedidoUsecase();
        }
    }
}
