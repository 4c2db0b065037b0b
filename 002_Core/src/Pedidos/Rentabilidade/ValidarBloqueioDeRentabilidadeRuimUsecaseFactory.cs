/*
 * Builds the single-item profitability block check for an account and passes the presenter through
 * unchanged; the use case tolerates a null presenter.
 */
namespace Core.Pedidos.Rentabilidade
{
    public static class ValidarBloqueioDeRentabilidadeRuimUsecaseFactory
    {
        public static ValidarBloqueioDeRentabilidadeRuimUsecase Make(int contaID, IValidarBloqueioDeRentabilidadeRuimPresenter presenter)
        {
            return new ValidarBloqueioDeRentabilidadeRuimUsecase(
                presenter,
                PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID),
                PedidoGatewaySQLiteFactory.Make(contaID),
                ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID)
            );
        }
    }
}
