/*
 * Returns the SQLite price table gateway for one account behind the gateway interface.
 */
using Core.Infraestrutura.Utils;

namespace Core.TabelasDePreco
{
    public static class TabelaPrecoSQLiteGatewayFactory
    {
        public static ITabelaPrecoGateway Make(int contaID)
        {
            return new TabelaPrecoGatewaySQLite(contaID);
        }
    }
}
