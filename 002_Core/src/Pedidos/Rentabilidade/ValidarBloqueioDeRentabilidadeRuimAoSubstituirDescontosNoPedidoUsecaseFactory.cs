/*
 * Builds the replace-discounts validation usecase for one account. It wires in a new permission
 * usecase and SQLite-backed order, item and configuration gateways from the same account ID, and
 * passes the presenter through.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class ValidarBloqueioDeRentabilidadeRuimAoSubstituirDescontosNoPedidoUsecaseFactory
    {
        public static ValidarBloqueioDeRentabilidadeRuimAoSubstituirDescontosNoPedidoUsecase Make(int contaID,
            IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter)
        {
            return new ValidarBloqueioDeRentabilidadeRuimAoSubstituirDescontosNoPedidoUsecase(presenter,
                PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID),
                PedidoGatewaySQLiteFactory.Make(contaID),
                ItemPedidoGatewaySQLiteFactory.Make(contaID),
                ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID));
        }
    }
}
