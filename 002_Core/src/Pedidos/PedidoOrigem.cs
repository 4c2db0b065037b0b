/*
 * Two origins whose values match PedidoOrigemEnum: Desconhecida is 0 and B2B is 7.
 */
namespace Core.Pedidos
{
    public enum PedidoOrigem
    {
        Desconhecida = 0,
        B2B = 7,
    }
}
