/*
 * Hands out a new SQLite preferences gateway on each call; the gateway holds no state.
 */
using Core.Infraestrutura.PreferenciasDoUsuario;

namespace Core.Infraestrutura.PreferenciasDoUsuario
{
    public static class PreferenciasGatewaySqLiteFactory
    {
        public static IPreferenciasGateway Make()
        {
            return new PreferenciasGatewaySqLite();
        }
    }
}
