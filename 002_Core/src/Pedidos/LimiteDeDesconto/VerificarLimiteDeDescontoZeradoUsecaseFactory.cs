/*
 * Builds the zero-limit check with an SQLite-backed colaborador and representada gateway and a
 * permission usecase for the given account id.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using Core.Colaboradores;

    public class VerificarLimiteDeDescontoZeradoUsecaseFactory
    {
        public static VerificarLimiteDeDescontoZeradoUsecase Make(int contaID)
        {
            return new VerificarLimiteDeDescontoZeradoUsecase(
                RepresentadaColaboradorGatewaySQLiteFactory.Make(),
                PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(contaID));
        }
    }
}
