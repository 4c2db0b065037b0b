/*
 * Checks whether the number of distinct products in an item's order lies within optional bounds,
 * and wraps the verdict and the count in a QuantidadeDeProdutosDiferentesAvaliado. A null bound
 * leaves that side open.
 */
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDeProdutosDiferentes : Filtro
    {
        readonly decimal? _minimo;
        readonly decimal? _maximo;

        public QuantidadeDeProdutosDiferentes(decimal? minimo = null, decimal? maximo = null)
        {
            _minimo = minimo;
            _maximo = maximo;
        }

        public decimal? Minimo => _minimo;
        public decimal? Maximo => _maximo;

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            var quantidadeDeProdutosDiferentesNoPedido = ObterQuantidadeDeProdutosDiferentesNoPedido(item);

            var satisfeito = (!_minimo.HasValue || quantidadeDeProdutosDiferentesNoPedido >= _minimo.Value) &&
                             (!_maximo.HasValue || quantidadeDeProdutosDiferentesNoPedido <= _maximo.Value);

            return new QuantidadeDeProdutosDiferentesAvaliado(this, satisfeito, _minimo, _maximo, quantidadeDeProdutosDiferentesNoPedido);
        }

        int ObterQuantidadeDeProdutosDiferentesNoPedido(IItemPedido item)
        {
            // The count is cached by order id, so every item of the same order reuses one
            // computation.
            return Cached.Get("QuantidadeDeProdutosDiferentes.EhSatisfeitoPor",
                new List<object> { item.PedidoID }, () =>
                {
                    // Items without an aggregator count once per distinct ProdutoID, and items
                    // under an aggregator count once per aggregator id. For example, items A, A, B
                    // and two items under aggregator 7 give 2 + 1 = 3.
                    int quantidadeProdutosDiferentes = item.Pedido.Itens.Where(x => !x.ProdutoAgregadorId.HasValue).Select(x => x.ProdutoID).Distinct().Count();
                    int quantidadeProdutosAgregadoresDiferentes = item.Pedido.Itens.Where(x => x.ProdutoAgregadorId.HasValue).GroupBy(x => x.ProdutoAgregadorId).Select(x => x.Key).Distinct().Count();
                    return quantidadeProdutosDiferentes + quantidadeProdutosAgregadoresDiferentes;
                }, "CalculadoraDeDesconto");
        }
    }
}
