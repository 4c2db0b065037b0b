/*
 * Builds a PermiteAdicionarDescontoUseCase from the SQLite collaborator gateway and a plan check
 * created for contaId. The two ids are forwarded as given.
 */
using Core.Colaboradores;

namespace Core.Pedidos.LimiteDeDesconto
{
    public static class PermiteAdicionarDescontoUseCaseFactory
    {
        public static PermiteAdicionarDescontoUseCase Make(int representadaId,
            int colaboradorId,
            int contaId)
        {
            return new PermiteAdicionarDescontoUseCase(
                RepresentadaColaboradorGatewaySQLiteFactory.Make(),
                PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(contaId),
                representadaId,
                colaboradorId
                );
        }
    }
}
