using System.Collections.Generic;
using System.Linq;
using Core.CasasDecimais;

namespace Core.Pedidos.Calculos
{
    /// <summary>
    /// Totals without taxes: net price in reais times quantity, with no IPI, ST or freight.
    /// </summary>
    public static class ObterTotalEmProdutos
    {
        public static decimal DoPedido(IPedido pedido)
        {
            return DosItens(pedido.Itens);
        }

        /// <summary>
        /// The unrounded item totals are summed and the sum is rounded once, as
        /// TotalDoPedidoEmProdutos. Example: 3 × 10.00 and 2 × 7.50 give 45.00.
        /// </summary>
        public static decimal DosItens(IEnumerable<IItemPedido> itens)
        {
            var total = itens.Sum(CalcularSemArredondar);
            return CamposDoPedido.TotalDoPedidoEmProdutos.Arredondar(total);
        }

        public static decimal DoItem(ItemPedido item)
        {
            return CamposDoItemDoPedido.TotalDoItemSemImpostos.Arredondar(CalcularSemArredondar(item));
        }

        internal static decimal CalcularSemArredondar(IItemPedido item)
        {
            return PrecoEmReal.Executar(item.PrecoFinal, item.CotacaoMoeda, item.ProdutoMoeda) * item.Quantidade;
        }
    }
}
