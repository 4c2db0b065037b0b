/*
 * Builds a new verification use case around the given preferences dependency on each call, with no
 * caching.
 */
using Core.Infraestrutura.PreferenciasDoUsuario;

namespace Core.Novidades.UseCases
{
    public static class VerificarPendenciaDeSincronizarNovidadeUseCaseFactory
    {
        public static VerificarPendenciaDeSincronizarNovidadeUseCase Make
            (IPreferenciasDoUsuarioUseCase preferenciasDoUsuarioUseCase) =>
            new VerificarPendenciaDeSincronizarNovidadeUseCase
                (preferenciasDoUsuarioUseCase);
    }
}
