/*
 * Wires the item edit discount check to the caller's presenter and to a
 * ValidarLimiteDeDescontoUsecase built for the given account id.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public static class ValidarLimiteDeDescontoNaEdicaoDeItemDePedidoUsecaseFactory
    {
        public static ValidarLimiteDeDescontoNaEdicaoDeItemDePedidoUsecase Make(int contaID, IValidarLimiteDeDescontoPresenter presenter)
        {
            return new ValidarLimiteDeDescontoNaEdicaoDeItemDePedidoUsecase(
                presenter,
                ValidarLimiteDeDescontoUsecaseFactory.Make(contaID));
        }
    }
}
