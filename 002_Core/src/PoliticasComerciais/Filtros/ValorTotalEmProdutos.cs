/*
 * Filters order items by the order's product total, with optional inclusive bounds. Unlike the
 * order-total filter, this one computes the value on every call, with no cache, and passes it to
 * the result for the suggestion rule.
 */
using Core.Pedidos;
using Core.Pedidos.Calculos;

namespace Core.PoliticasComerciais.Filtros
{
    public class ValorTotalEmProdutos : Filtro
    {
        private readonly decimal? _minimo;
        private readonly decimal? _maximo;

        public ValorTotalEmProdutos(decimal? minimo = null, decimal? maximo = null)
        {
            _minimo = minimo;
            _maximo = maximo;
        }

        public decimal? Minimo { get { return _minimo; } }
        public decimal? Maximo { get { return _maximo; } }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // item.Pedido is passed without a null check, so the item must be attached to an
            // order.
            decimal totalDoPedido = ObterTotalEmProdutos.DoPedido(item.Pedido);
            // Missing bounds count as met; with minimo 200 and no maximo, a product total of 200
            // passes and 199 does not.
            var minimoSatisfeito = _minimo.HasValue ? totalDoPedido >= _minimo.Value : true;
            var maximoSatisfeito = _maximo.HasValue ? totalDoPedido <= _maximo : true;
            var ehSatisfeito = minimoSatisfeito && maximoSatisfeito;

            return new ValorTotalEmProdutosAvaliado(this, ehSatisfeito, _minimo, _maximo, totalDoPedido);
        }
    }
}
