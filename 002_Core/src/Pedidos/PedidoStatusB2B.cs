/*
 * B2B state read from IPedido.StatusB2B: 0, 1 or 2.
 */
namespace Core.Pedidos
{
    public enum PedidoStatusB2B
    {
        NaoB2B = 0,
        EmAberto = 1,
        Concluido = 2
    }
}
