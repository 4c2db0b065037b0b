/*
 * Builds the plan check on top of the account gateway that ContaGatewaySQLiteFactory makes for
 * contaID.
 */
using Core.Empresas;

namespace Core.Pedidos.LimiteDeDesconto
{
    public static class PermiteVisualizarLimiteDeDescontoUsecaseFactory
    {
        public static PermiteVisualizarLimiteDeDescontoUsecase Make(int contaID)
        {
            return new PermiteVisualizarLimiteDeDescontoUsecase(
                ContaGatewaySQLiteFactory.Make(contaID)
                );
        }
    }
}
