/*
 * Wires the older listing for one account with the SQLite gateway, the minimum-value checker and
 * the given presenter. The checker takes its plan from the session, not from the plano argument.
 */
using Core.CondicoesDePagamento;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    [System.Obsolete("Use " + nameof(NovoObterCondicoesDePagamentoUsecaseFactory))]
    public class ObterCondicoesDePagamentoUsecaseFactory
    {
        public static ObterCondicoesDePagamentoUsecase Make(
            int contaID,
            string plano,
            IObterCondicoesDePagamentoPresenter presenter)
        {
            return new ObterCondicoesDePagamentoUsecase(
                ObterCondicoesPagamentoAcessiveisAoClienteUsecaseFactory.Make(contaID, plano),
                VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make(),
                CondicaoPagamentoSQLiteGatewayFactory.Make(contaID),
                presenter);
        }
    }
}
