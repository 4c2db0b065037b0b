/*
 * Builds the use case that works out which collaborator ids may serve a client. It combines a team
 * gateway for the session's collaborator with a SQLite collaborator-client gateway, both created
 * when Make is called.
 */
using Core.Colaboradores.Equipes;
using Core.Pedidos;

namespace Core.Colaboradores
{
    public static class ObterColaboradoresDisponiveisParaOClienteUseCaseFactory
    {
        public static ObterColaboradoresIdsDisponiveisParaOClienteUsecase Make()
        {
            var equipeGateway = EquipeGatewaySQLiteFactory.Make();
            var colaboradorClienteGateway = ColaboradorClienteGatewaySQLiteFactory.Make();

            return new ObterColaboradoresIdsDisponiveisParaOClienteUsecase(
                equipeGateway,
                colaboradorClienteGateway
            );
        }
    }
}
