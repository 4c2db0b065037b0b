/*
 * Builds the order-wide profitability block check with the permission use case and the SQLite
 * order and configuration gateways, all for the same account ID.
 */
namespace Core.Pedidos.Rentabilidade
{
    public static class ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecaseFactory
    {
        public static ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecase Make(int contaID)
        {
            return new ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecase(
                PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID),
                PedidoGatewaySQLiteFactory.Make(contaID),
                ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID)
            );
        }
    }
}
