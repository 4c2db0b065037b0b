/*
 * Builds the add-discounts validation usecase for one account. It gives the usecase a new
 * permission usecase and SQLite-backed order, item and configuration gateways, all created from
 * the same account ID, and passes the presenter through.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class ValidarBloqueioDeRentabilidadeRuimAoAdicionarDescontosNoPedidoUsecaseFactory
    {
        public static ValidarBloqueioDeRentabilidadeRuimAoAdicionarDescontosNoPedidoUsecase Make(int contaID,
            IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter)
        {
            return new ValidarBloqueioDeRentabilidadeRuimAoAdicionarDescontosNoPedidoUsecase(presenter,
                PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID),
                PedidoGatewaySQLiteFactory.Make(contaID),
                ItemPedidoGatewaySQLiteFactory.Make(contaID),
                ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID));
        }
    }
}
