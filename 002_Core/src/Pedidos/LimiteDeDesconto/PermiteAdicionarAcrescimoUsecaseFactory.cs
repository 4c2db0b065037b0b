/*
 * Assembles a PermiteAdicionarAcrescimoUseCase from the SQLite collaborator gateway and a plan
 * check bound to contaId. It passes representadaId and colaboradorId through unchanged.
 */
using Core.Colaboradores;

namespace Core.Pedidos.LimiteDeDesconto
{
    public static class PermiteAdicionarAcrescimoUsecaseFactory
    {
        public static PermiteAdicionarAcrescimoUseCase Make(int representadaId,
            int colaboradorId,
            int contaId)
        {           
            return new PermiteAdicionarAcrescimoUseCase(
                RepresentadaColaboradorGatewaySQLiteFactory.Make(),
                PermiteVisualizarLimiteDeDescontoUsecaseFactory.Make(contaId),
                representadaId,
                colaboradorId
                );
        }
    }
}
