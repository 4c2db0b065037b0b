/*
 * Builds a DeterminarRentabilidadeDoItemUsecase for one account, with a fresh permission usecase,
 * so its cached answer starts empty, and a SQLite-backed configuration gateway.
 */
namespace Core.Pedidos.Rentabilidade
{
    public static class DeterminarRentabilidadeDoItemUsecaseFactory
    {
        public static DeterminarRentabilidadeDoItemUsecase Make(int contaID, IVisibilidadeRentabilidadePresenter presenter)
        {
            return new DeterminarRentabilidadeDoItemUsecase(PermiteVisualizarRentabilidadeUsecaseFactory.Make(contaID),
                ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(contaID),
                presenter);
        }
    }
}
