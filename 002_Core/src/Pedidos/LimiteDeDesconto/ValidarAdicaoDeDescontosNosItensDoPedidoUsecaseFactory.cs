/*
 * Builds the desconto-list validator for an account. The limit rule and the item gateway are
 * created for contaID, and the caller's presenter receives the outcome.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public static class ValidarAdicaoDeDescontosNosItensDoPedidoUsecaseFactory
    {
        public static ValidarAdicaoDeDescontosNosItensDoPedidoUsecase Make(int contaID, IValidarLimiteDeDescontoNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter)
        {
            return new ValidarAdicaoDeDescontosNosItensDoPedidoUsecase(presenter,
                                                                       ValidarLimiteDeDescontoUsecaseFactory.Make(contaID),
                                                                       ItemPedidoGatewaySQLiteFactory.Make(contaID));
        }
    }
}
