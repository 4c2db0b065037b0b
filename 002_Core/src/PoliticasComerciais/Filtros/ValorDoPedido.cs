/*
 * Filters order items by the order total, with an optional lower and upper bound, both inclusive.
 * Avaliar gets the satisfied flag and the total through Cached.Get, under a key made from the
 * method name and this filter's hash code in the "CalculadoraDeDesconto" group. CalcularPolitica
 * supplies the value when it is computed. The total goes to the result so it can decide on
 * suggestions.
 */
using Core.Pedidos;
using Core.Pedidos.Calculos;
using System.Collections.Generic;
using Core.Infraestrutura.Utils;

namespace Core.PoliticasComerciais.Filtros
{
    public class ValorDoPedido : Filtro
    {
        private readonly decimal? _minimo;
        private readonly decimal? _maximo;

        public ValorDoPedido(decimal? minimo = null, decimal? maximo = null)
        {
            _minimo = minimo;
            _maximo = maximo;
        }

        public decimal? Minimo { get { return _minimo; } }
        public decimal? Maximo { get { return _maximo; } }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // The only key parameter is this filter's hash code; the item does not appear in the
            // key.
            var parametros = new List<object> { GetHashCode() };
            (var ehSatisfeito, var totalDoPedido) = Cached.Get(nameof(ValorDoPedido) + "." + nameof(Avaliar), parametros, () =>
            {
                return CalcularPolitica(item);
            }, "CalculadoraDeDesconto");

            return new ValorDoPedidoAvaliado(this, ehSatisfeito, _minimo, _maximo, totalDoPedido);
        }

        private (bool ehSatisfeito, decimal totalDoPedido) CalcularPolitica(IItemPedido item)
        {
            decimal totalDoPedido = ObterTotal.DoPedido(item.Pedido);
            // A missing bound counts as met, so ValorDoPedido() with no bounds accepts every
            // order.
            var minimoSatisfeito = _minimo.HasValue ? totalDoPedido >= _minimo.Value : true;
            var maximoSatisfeito = _maximo.HasValue ? totalDoPedido <= _maximo : true;

            // Example: minimo 100 and maximo 500 with a total of 500 gives true, since both
            // comparisons include the bound; a total of 99.99 gives false.
            return (minimoSatisfeito && maximoSatisfeito, totalDoPedido);
        }
    }
}
