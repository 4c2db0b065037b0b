/*
 * Copies payment condition choices to an order and back from it.
 */
using Core.Pedidos;

namespace Core.CondicoesDePagamento
{
    public interface ICondicaoDePagamentoViewModel
    {
        void AtribuirAoPedido(Pedido pedido);
        void ObterDoPedido(Pedido pedido);
    }
}
