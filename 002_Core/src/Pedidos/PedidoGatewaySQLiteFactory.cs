/*
 * Builds the SQLite order gateway for an account, passing an account-scoped payment-condition
 * gateway and the default collaborator and configuration gateways.
 */
using Core.CondicoesDePagamento;
using Core.Colaboradores;
using Core.Configuracoes;

namespace Core.Pedidos
{
    public static class PedidoGatewaySQLiteFactory
    {
        public static IPedidoGateway Make(int contaID)
        {
            return new PedidoGatewaySQLite(contaID, CondicaoPagamentoSQLiteGatewayFactory.Make(contaID), ColaboradorGatewaySQLiteFactory.Make(), ConfiguracoesGatewayFactory.Make());
        }
    }
}
