/*
 * Builds ValidarIntegridadeDoPedido for the company in Sessao.sessao.EmpresaLogada.
 */
using Core.CondicoesDePagamento;
using Core.Infraestrutura.Utils;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;

namespace Core.Pedidos
{
    public class ValidarIntegridadeDoPedidoFactory
    {
        public static ValidarIntegridadeDoPedido Make()
        {
            var empresaId = Sessao.sessao.EmpresaLogada.ID;

            return new ValidarIntegridadeDoPedido(
                VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make(),
                ValidarBloqueioDeRentabilidadeRuimUsecaseFactory.Make(empresaId, presenter: null),
                CondicaoPagamentoSQLiteGatewayFactory.Make(empresaId));
        }
    }
}
