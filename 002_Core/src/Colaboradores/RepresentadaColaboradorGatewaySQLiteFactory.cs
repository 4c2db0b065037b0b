/*
 * Builds the gateway with a SQLite collaborator gateway, used only for the administrator check.
 */
namespace Core.Colaboradores
{
    public static class RepresentadaColaboradorGatewaySQLiteFactory
    {
        public static RepresentadaColaboradorGatewaySQLite Make()
        {
            return new RepresentadaColaboradorGatewaySQLite(ColaboradorGatewaySQLiteFactory.Make());
        }
    }
}
