/*
 * Builds a NovidadeGateway backed by a fresh PreferenciasDoUsuarioUseCase on every call.
 */
using Core.Infraestrutura.PreferenciasDoUsuario;

namespace Core.Novidades
{
    public static class NovidadeGatewayFactoy
    {
        public static NovidadeGateway Make() => new NovidadeGateway(new PreferenciasDoUsuarioUseCase());
    }
}
