/*
 * Asynchronously shows the given message when the order has a zero-quantity item, and returns a
 * boolean.
 */
using System.Threading.Tasks;

namespace Core.Pedidos
{
    public interface IPedidoService
    {
        Task<bool> ExibirMensagemSePedidoPossuirItemComQuantidadeZeradaAsync(Pedido pedido, string mensagem);
    }
}
