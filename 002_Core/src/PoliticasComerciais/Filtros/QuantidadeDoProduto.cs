/*
 * Checks whether the total quantity of the evaluated item's product in its order lies within
 * optional bounds. Per-product totals for the whole order are built once and cached. The item's
 * key is then looked up, and the verdict and total go to a QuantidadeDoProdutoAvaliado.
 */
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDoProduto : Filtro
    {
        readonly decimal? _minimo;
        readonly decimal? _maximo;

        public QuantidadeDoProduto(decimal? minimo = null, decimal? maximo = null)
        {
            _minimo = minimo;
            _maximo = maximo;
        }

        public decimal? Minimo => _minimo;
        public decimal? Maximo => _maximo;

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            var quantidadeDeCadaProduto = ObterQuantidadeDeCadaProduto(item.Pedido);

            // Items under an aggregator are measured by the aggregator's combined quantity, which
            // matches how the dictionary is keyed.
            var chave = item.ProdutoAgregadorId ?? item.ProdutoID;
            // A missing key leaves the total at 0, which fails any positive minimum.
            quantidadeDeCadaProduto.TryGetValue(chave, out decimal quantidadeTotalDoProdutoNoPedido);

            var satisfeito = (!_minimo.HasValue || quantidadeTotalDoProdutoNoPedido >= _minimo.Value) &&
                             (!_maximo.HasValue || quantidadeTotalDoProdutoNoPedido <= _maximo.Value);

            return new QuantidadeDoProdutoAvaliado(this, satisfeito, _minimo, _maximo, quantidadeTotalDoProdutoNoPedido);
        }

        IDictionary<int, decimal> ObterQuantidadeDeCadaProduto(IPedido pedido)
        {
            // Keyed by this filter's hash code, so the same filter instance reuses the first
            // dictionary it built.
            return Cached.Get("QuantidadeDoProduto.ObterQuantidadeDeCadaProduto",
                new List<object>() { GetHashCode() }, () =>
                {
                    return ObterItensParaODicionario(pedido);
                }, "CalculadoraDeDesconto");
        }

        IDictionary<int, decimal> ObterItensParaODicionario(IPedido pedido)
        {
            var itensSemAgrupador = pedido.Itens.Where(item => !item.ProdutoAgregadorId.HasValue)
                .GroupBy(item => item.ProdutoID)
                .ToDictionary(a => a.Key, a => a.SomarQuantidadeDosItens());

            var itensComAgrupador = pedido.Itens.Where(item => item.ProdutoAgregadorId.HasValue)
                .GroupBy(item => item.ProdutoAgregadorId.GetValueOrDefault())
                .ToDictionary(a => a.Key, a => a.SomarQuantidadeDosItens());

            // Junta os dois dicionarios em um dicionario só
            // ref https://stackoverflow.com/a/1490610,
            return itensSemAgrupador.Concat(itensComAgrupador)
                .GroupBy(a => a.Key)
                .ToDictionary(g => g.Key, g => g.Sum(a => a.Value));
        }
    }
}
