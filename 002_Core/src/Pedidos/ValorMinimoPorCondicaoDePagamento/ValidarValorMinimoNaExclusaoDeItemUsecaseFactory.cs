/*
 * Creates the exclusion validation for one account from the SQLite payment-condition gateway, a
 * checker using the session plan, and the given presenter.
 */
using Core.CondicoesDePagamento;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class ValidarValorMinimoNaExclusaoDeItemUsecaseFactory
    {
        public static ValidarValorMinimoNaExclusaoDeItemUsecase Make(int contaID, IValidarValorMinimoPresenter presenter)
        {
            return new ValidarValorMinimoNaExclusaoDeItemUsecase(
                CondicaoPagamentoSQLiteGatewayFactory.Make(contaID),
                VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make(),
                presenter
                );
        }
    }
}
