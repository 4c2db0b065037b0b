/*
 * Builds the news sync use case around the given connection check, creating a fresh set of its
 * collaborators on every call.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.PreferenciasDoUsuario;

namespace Core.Novidades.UseCases
{
    public static class SincronizarNovidadeSeNecessarioUseCaseFactory
    {
        public static SincronizarNovidadeSeNecessarioUseCase Make(IConexaoInternet conexaoInternet)
        {
            // Shared by the pending check, the gateway and the use case itself.
            var preferenciasDoUsuarioUseCase = new PreferenciasDoUsuarioUseCase();
            return new SincronizarNovidadeSeNecessarioUseCase(
                conexaoInternet,
                VerificarPendenciaDeSincronizarNovidadeUseCaseFactory.Make(preferenciasDoUsuarioUseCase),
                new NovidadeGateway(preferenciasDoUsuarioUseCase),
                preferenciasDoUsuarioUseCase);
        }
    }
}
