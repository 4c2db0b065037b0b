/*
 * Counts orders with Pedido.ObterQuantidade using empty search text and no status.
 */
namespace Core.Pedidos
{
    public class ObterQuantidadeDePedidosOfflineUsecase
    {
        public int Executar()
        {
            return Pedido.ObterQuantidade(string.Empty, null);
        }
    }
}
