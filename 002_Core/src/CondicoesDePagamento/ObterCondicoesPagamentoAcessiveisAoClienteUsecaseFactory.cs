/*
 * Builds the use case with a SQLite gateway for the account and with the plan string that decides
 * whether per-client conditions apply.
 */
namespace Core.CondicoesDePagamento
{
    public static class ObterCondicoesPagamentoAcessiveisAoClienteUsecaseFactory
    {
        public static ObterCondicoesPagamentoAcessiveisAoClienteUsecase Make(int contaID, string plano)
        {
            var gateway = CondicaoPagamentoSQLiteGatewayFactory.Make(contaID);
            return new ObterCondicoesPagamentoAcessiveisAoClienteUsecase(gateway, plano);
        }
    }
}
