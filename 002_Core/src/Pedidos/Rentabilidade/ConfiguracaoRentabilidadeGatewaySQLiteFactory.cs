/*
 * Builds the SQLite profitability gateway for one account and returns it as
 * IConfiguracaoRentabilidadeGateway.
 */
namespace Core.Pedidos.Rentabilidade
{
    public static class ConfiguracaoRentabilidadeGatewaySQLiteFactory
    {
        public static IConfiguracaoRentabilidadeGateway Make(int contaID)
        {
            return new ConfiguracaoRentabilidadeGatewaySQLite(contaID);
        }
    }
}
