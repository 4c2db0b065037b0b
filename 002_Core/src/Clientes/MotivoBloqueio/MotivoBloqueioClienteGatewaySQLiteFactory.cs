/*
 * Supplies a new SQLite-backed IMotivoBloqueioClienteGateway on each call.
 */
namespace Core.Clientes.MotivoBloqueio
{
    public static class MotivoBloqueioClienteGatewaySQLiteFactory
    {
        public static IMotivoBloqueioClienteGateway Make()
        {
            return new MotivoBloqueioClienteGatewaySQLite();
        }
    }
}
