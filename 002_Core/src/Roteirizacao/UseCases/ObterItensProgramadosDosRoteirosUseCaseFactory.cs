/*
 * Builds ObterItensProgramadosDosRoteirosUseCase from six collaborators, each made fresh by its
 * own factory: the roteiro-dates use case, the collaborator gateway, the active-roteiros use case,
 * the roteiro-client use case, the client gateway and the collaborator-client gateway.
 */
using Core.Clientes;
using Core.Colaboradores;

namespace Core.Roteirizacao.UseCases
{
    public static class ObterItensProgramadosDosRoteirosUseCaseFactory
    {
        public static ObterItensProgramadosDosRoteirosUseCase Make()
        {
            return new ObterItensProgramadosDosRoteirosUseCase(
                ObterDatasDosRoteirosUseCaseFactory.Make(),
                ColaboradorGatewaySQLiteFactory.Make(),
                ObterRoteirosAtivosDoUsuarioUseCaseFactory.Make(),
                ObterRoteiroClienteUseCaseFactory.Make(),
                ClienteGatewaySQLiteFactory.Make(),
                ColaboradorClienteGatewaySQLiteFactory.Make());
        }
    }
}
