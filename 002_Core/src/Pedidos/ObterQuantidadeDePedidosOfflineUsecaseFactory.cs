/*
 * Creates a new, stateless ObterQuantidadeDePedidosOfflineUsecase on every call.
 */
namespace Core.Pedidos
{
    public static class ObterQuantidadeDePedidosOfflineUsecaseFactory
    {
        public static ObterQuantidadeDePedidosOfflineUsecase Make()
        {
            return new ObterQuantidadeDePedidosOfflineUsecase();
        }
    }
}
