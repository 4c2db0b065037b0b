/*
 * Builds an ObterRentabilidadeDoPedidoUsecase for one account; the presenter must not be null,
 * because the usecase calls it unconditionally.
 */
namespace Core.Pedidos.Rentabilidade
{
    public static class ObterRentabilidadeDoPedidoUsecaseFactory
    {
        public static ObterRentabilidadeDoPedidoUsecase Make(int contaID, IVisibilidadeRentabilidadePresenter presenter)
        {
            return new ObterRentabilidadeDoPedidoUsecase(PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID),
                ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID),
                presenter);
        }
    }
}
