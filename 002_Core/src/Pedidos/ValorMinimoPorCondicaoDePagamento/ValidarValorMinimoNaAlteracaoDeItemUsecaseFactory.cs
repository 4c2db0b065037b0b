/*
 * Creates the item-change validation for one account, wiring the SQLite payment-condition gateway,
 * a checker using the session plan, and the given presenter.
 */
using Core.CondicoesDePagamento;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class ValidarValorMinimoNaAlteracaoDeItemUsecaseFactory
    {
        public static ValidarValorMinimoNaAlteracaoDeItemUsecase Make(int contaID, IValidarValorMinimoPresenter presenter)
        {
            return new ValidarValorMinimoNaAlteracaoDeItemUsecase(
                    CondicaoPagamentoSQLiteGatewayFactory.Make(contaID),
                    VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make(),
                    presenter
                );
        }
    }
}
