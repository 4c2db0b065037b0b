/*
 * Reports a discount limit exceeded overall, or by one item together with that limit.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public interface IValidarLimiteDeDescontoNaAdicaoDeDescontosNosItensDoPedidoPresenter
    {
        void SuperouLimiteDeDesconto(decimal limiteDeDesconto);
        void ItemQueSuperouLimiteDeDesconto(decimal limiteDeDesconto, IItemPedido item);
    }
}
