/*
 * Builds a DeterminarRentabilidadeDoPedidoUsecase for one account; the presenter may be omitted,
 * in which case the usecase only returns the band.
 */
namespace Core.Pedidos.Rentabilidade
{
    public static class DeterminarRentabilidadeDoPedidoUsecaseFactory
    {
        public static DeterminarRentabilidadeDoPedidoUsecase Make(int contaID, IVisibilidadeRentabilidadePresenter presenter = null)
        {
            return new DeterminarRentabilidadeDoPedidoUsecase(PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID),
                ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID),
                presenter);
        }
    }
}
