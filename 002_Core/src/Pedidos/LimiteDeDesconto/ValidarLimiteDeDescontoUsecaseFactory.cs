/*
 * Builds ValidarLimiteDeDescontoUsecase with a permission check for the given account id and an
 * SQLite-backed gateway for colaborador and representada settings.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using Core.Colaboradores;
    using Core.Infraestrutura.Database;

    public static class ValidarLimiteDeDescontoUsecaseFactory
    {
        public static ValidarLimiteDeDescontoUsecase Make(int contaID)
        {
            return new ValidarLimiteDeDescontoUsecase(
                PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(contaID),
                RepresentadaColaboradorGatewaySQLiteFactory.Make());
        }
    }
}
