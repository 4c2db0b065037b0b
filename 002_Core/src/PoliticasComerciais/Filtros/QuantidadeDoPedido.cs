/*
 * Checks whether the summed quantity of all items in an order lies within optional bounds, and
 * returns a QuantidadeDoPedidoAvaliado with the verdict.
 */
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDoPedido : Filtro
    {
        readonly decimal? _minimo;
        readonly decimal? _maximo;

        public QuantidadeDoPedido(decimal? minimo = null, decimal? maximo = null)
        {
            _minimo = minimo;
            _maximo = maximo;
        }

        public decimal? Minimo => _minimo;
        public decimal? Maximo => _maximo;

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            // The verdict and total are cached as one tuple keyed only by this filter's hash code.
            // Repeated evaluations of the same filter instance therefore return the first computed
            // tuple.
            var SatisfeitoEQuantidadeFilter = Cached.Get("QuantidadeDoPedido.Avaliar",
                new List<object> { GetHashCode() }, () =>
                {
                    var quantidadeDoPedido = item.Pedido.Itens.SomarQuantidadeDosItens();

                    var satisfeito = (!_minimo.HasValue || quantidadeDoPedido >= _minimo.Value) &&
                    (!_maximo.HasValue || quantidadeDoPedido <= _maximo.Value);

                    return (satisfeito, quantidadeDoPedido);
                }, "CalculadoraDeDesconto");

            return new QuantidadeDoPedidoAvaliado(this, SatisfeitoEQuantidadeFilter.Item1, _minimo, _maximo,
                                                  SatisfeitoEQuantidadeFilter.Item2);
        }
    }
}
