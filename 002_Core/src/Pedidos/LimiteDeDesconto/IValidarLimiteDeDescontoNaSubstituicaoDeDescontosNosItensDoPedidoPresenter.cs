/*
 * Reports that replacing item discounts exceeded the given discount limit.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public interface IValidarLimiteDeDescontoNaSubstituicaoDeDescontosNosItensDoPedidoPresenter
    {
        void SuperouLimiteDeDesconto(decimal limiteDeDesconto);
    }
}
