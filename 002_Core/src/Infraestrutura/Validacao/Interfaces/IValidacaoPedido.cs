/*
 * Two validation entry points for an order header, one used before saving and one before
 * generating; each returns a ResultadoGeracaoPedido.
 */
using Core.Infraestrutura.Validacao.Pedido;
using Core.Pedidos;

namespace Core.Infraestrutura.Validacao.Interfaces
{
    public interface IValidacaoPedido
    {
        ResultadoGeracaoPedido ValidarSalvar(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido);
        ResultadoGeracaoPedido ValidarGerarPedido(CabecalhoDoPedidoParaValidacao cabecalhoDoPedido);
    }
}
