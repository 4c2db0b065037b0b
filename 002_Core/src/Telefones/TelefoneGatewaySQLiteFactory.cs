/*
 * Creates the SQLite phone gateway behind its interface; it needs no arguments.
 */
namespace Core.Telefones
{
    public static class TelefoneGatewaySQLiteFactory
    {
        public static ITelefoneGateway Make()
        {
            return new TelefoneGatewaySQLite();
        }
    }
}
