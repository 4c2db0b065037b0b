/*
 * Assembles the discount-time validation for one account from the SQLite payment-condition
 * gateway, a checker whose plan comes from the session, and the caller's presenter.
 */
using Core.CondicoesDePagamento;

namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class ValidarValorMinimoNaAdicaoDeDescontoUsecaseFactory
    {
        public static ValidarValorMinimoNaAdicaoDeDescontoUsecase Make(int contaID, IValidarValorMinimoPresenter presenter)
        {
            return new ValidarValorMinimoNaAdicaoDeDescontoUsecase(
                CondicaoPagamentoSQLiteGatewayFactory.Make(contaID), 
                VerificarValorMinimoCondicaoDePagamentoUsecaseFactory.Make(), 
                presenter
            );
        }
    }
}
