/*
 * Builds the use case that links the policies in force to an order, backed by a fresh SQLite
 * discount policy gateway on each call.
 */
using Core.PoliticasComerciais.Usecases;

namespace Core.PoliticasComerciais.Factories
{
    public static class AssociarPoliticasVigentesAoPedidoUsecaseFactory
    {
        public static AssociarPoliticasVigentesAoPedidoUsecase Make()
        {
            return new AssociarPoliticasVigentesAoPedidoUsecase(new PoliticaDeDescontosGatewaySQLite());
        }
    }
}
