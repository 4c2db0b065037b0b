/*
 * Creates the discount substitution check with the caller's presenter and a
 * ValidarLimiteDeDescontoUsecase built for the given account id.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarSubstituicaoDeDescontosNosItensDoPedidoUsecaseFactory
    {
        public static ValidarSubstituicaoDeDescontosNosItensDoPedidoUsecase Make(int contaID, IValidarLimiteDeDescontoNaSubstituicaoDeDescontosNosItensDoPedidoPresenter presenter)
        {
            return new ValidarSubstituicaoDeDescontosNosItensDoPedidoUsecase(
                presenter,
                ValidarLimiteDeDescontoUsecaseFactory.Make(contaID));
        }
    }
}
