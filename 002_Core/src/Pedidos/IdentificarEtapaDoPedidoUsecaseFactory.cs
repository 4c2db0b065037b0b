/*
 * Returns a new IdentificarEtapaDoPedidoUsecase, which holds no state.
 */
namespace Core.Pedidos
{
    public static class IdentificarEtapaDoPedidoUsecaseFactory
    {
        public static IdentificarEtapaDoPedidoUsecase Make()
        {
            return new IdentificarEtapaDoPedidoUsecase();
        }
    }
}
