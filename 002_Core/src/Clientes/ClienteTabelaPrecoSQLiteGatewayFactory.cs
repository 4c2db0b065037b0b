/*
 * Builds the client price-table gateway for one account, giving its price-table gateway the same
 * account ID.
 */
using Core.TabelasDePreco;

namespace Core.Clientes
{
    public static class ClienteTabelaPrecoSQLiteGatewayFactory
    {
        public static IClienteTabelaPrecoGateway Make(int contaID)
        {
            return new ClienteTabelaPrecoSQLiteGateway(
                TabelaPrecoSQLiteGatewayFactory.Make(contaID),
                contaID);
        }
    }
}
