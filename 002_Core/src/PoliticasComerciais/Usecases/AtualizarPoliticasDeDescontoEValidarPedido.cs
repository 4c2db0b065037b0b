/*
 * Runs the discount-policy update and then the integrity validation, returning the updated order.
 * The validation is given the order as the update left it, not the original, so swapping the two
 * calls would check values the update then replaces.
 */
using Core.Pedidos;

namespace Core.PoliticasComerciais.Usecases
{
    public class AtualizarPoliticasDeDescontoEValidarPedido
    {
        private readonly AtualizarPoliticasDeDescontoDoPedido _atualizarPoliticasDeDescontoDoPedido;
        private readonly ValidarIntegridadeDoPedido _validarIntegridadeDoPedido;

        public AtualizarPoliticasDeDescontoEValidarPedido(AtualizarPoliticasDeDescontoDoPedido atualizarPoliticasDeDescontoDoPedido, ValidarIntegridadeDoPedido validarIntegridadeDoPedido)
        {
            _atualizarPoliticasDeDescontoDoPedido = atualizarPoliticasDeDescontoDoPedido;
            _validarIntegridadeDoPedido = validarIntegridadeDoPedido;
        }
        public IPedido Executar(IPedido pedidoOriginal)
        {
            var pedidoAtualizado = _atualizarPoliticasDeDescontoDoPedido.Executar(pedidoOriginal);
            _validarIntegridadeDoPedido.Executar(pedidoAtualizado);
            return pedidoAtualizado;
        }
    }
}
