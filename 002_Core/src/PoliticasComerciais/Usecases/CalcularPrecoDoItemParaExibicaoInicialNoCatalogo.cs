/*
 * Works out an item's reference price for the catalogue by running the policy calculation on a
 * copy of the item at quantity 1, inside a copy of the order holding only that item. The original
 * order and item stay untouched; the copy comes back attached to the real order, with a flag
 * telling whether its final price changed.
 */
using Core.Infraestrutura.Threading.Tasks;
using Core.Pedidos;
using System.Threading;
using System.Threading.Tasks;

namespace Core.PoliticasComerciais.Usecases
{
    public class CalcularPrecoDoItemParaExibicaoInicialNoCatalogo
    {
        public delegate IItemPedido CalcularPoliticasDoItemPedidoDelegate(IPedido pedido, IItemPedido itemPedido);
        private readonly CalcularPoliticasDoItemPedidoDelegate _calcularPoliticasDoItemPedidoDelegate;
        public CalcularPrecoDoItemParaExibicaoInicialNoCatalogo(CalcularPoliticasDoItemPedidoDelegate calcularPoliticasDoItemPedidoDelegate)
        {
            _calcularPoliticasDoItemPedidoDelegate = calcularPoliticasDoItemPedidoDelegate;
        }
        public async Task<(IItemPedido itemPedidoClonado, bool politicaValorAdicionado)> ExecutarAsync(IPedido pedido, IItemPedido itemPedido, CancellationToken token = default)
        {
            return await AppTask.Run(() => Executar(pedido, itemPedido, token), token);
        }
        public (IItemPedido itemPedidoClonado, bool politicaValorAdicionado) Executar(IPedido pedido, IItemPedido itemPedido, CancellationToken token = default)
        {
            // Cloned without items so that clearing and refilling the copy's item list in
            // ExecutarClones leaves the real order's items alone.
            var pedidoClone = pedido.CloneIgnorandoItens();
            var itemPedidoClone = itemPedido.Clone();

            itemPedidoClone.Pedido = pedidoClone;

            token.ThrowIfCancellationRequested();

            var resultado = ExecutarClones(pedidoClone, itemPedidoClone);

            // Points the returned copy back at the real order once the throwaway one has served
            // for pricing.
            resultado.itemPedidoClonado.Pedido = pedido;

            token.ThrowIfCancellationRequested();

            return resultado;
        }

        private (IItemPedido itemPedidoClonado, bool politicaValorAdicionado) ExecutarClones(IPedido pedido, IItemPedido itemPedido)
        {
            decimal precoOriginalDoItemPedido = itemPedido.PrecoFinal;

            var quantidadeOriginal = itemPedido.Quantidade;
            itemPedido.Quantidade = 1; //Precisamos retornar o preco final de referencia (diminuindo o valor somente quando existe faixa de quantidade)

            pedido.Itens.Clear();
            pedido.Itens.Add(itemPedido);

            var itemPedidoAtualizado = _calcularPoliticasDoItemPedidoDelegate(pedido, itemPedido);

            // Quantity is restored after pricing, so the price stays the one worked out for 1
            // unit.
            itemPedidoAtualizado.Quantidade = quantidadeOriginal;

            // E.g. a final price of 100 before and 90 after gives true; an unchanged price gives
            // false.
            var politicaValorAdicionado = precoOriginalDoItemPedido != itemPedidoAtualizado.PrecoFinal;

            return (itemPedido: itemPedidoAtualizado, politicaValorAdicionado);
        }
    }
}
