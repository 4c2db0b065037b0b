/*
 * Creates a permission usecase for one account from a SQLite account gateway; each call returns a
 * new instance with an empty cache.
 */
using Core.Empresas;

namespace Core.Pedidos.Rentabilidade
{
    public static class PermiteVisualizarRentabilidadeUsecaseFactory
    {
        public static PermiteVisualizarRentabilidadeUsecase Make(int contaID)
        {
            return new PermiteVisualizarRentabilidadeUsecase(ContaGatewaySQLiteFactory.Make(contaID));
        }
    }
}
