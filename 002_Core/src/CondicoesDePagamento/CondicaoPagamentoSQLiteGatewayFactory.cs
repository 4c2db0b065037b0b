/*
 * Passes the account ID to the gateway, which uses it as its company filter.
 */
namespace Core.CondicoesDePagamento
{
    public static class CondicaoPagamentoSQLiteGatewayFactory
    {
        public static ICondicaoPagamentoGateway Make(int contaID)
        {
            return new CondicaoPagamentoSQLiteGateway(contaID);
        }
    }
}
