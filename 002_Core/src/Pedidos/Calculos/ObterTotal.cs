using System.Collections.Generic;
using System.Linq;
using Core.CasasDecimais;
using Core.Impostos.Calculos;

namespace Core.Pedidos.Calculos
{
    /// <summary>
    /// Totals with taxes, as in ModeloItemPedido.Subtotal and ModeloPedido.ValorTotal.
    /// </summary>
    public static class ObterTotal
    {
        /// <summary>
        /// Sum of the item totals plus the order freight (null counts as 0), rounded as
        /// TotalDoPedido.
        /// </summary>
        public static decimal DoPedido(IPedido pedido)
        {
            var total = DosItens(pedido.Itens) + pedido.ValorFrete.GetValueOrDefault();
            return CamposDoPedido.TotalDoPedido.Arredondar(total);
        }

        /// <summary>
        /// Sum of the item totals, each already rounded as TotalDoItem. No freight.
        /// </summary>
        public static decimal DosItens(IEnumerable<IItemPedido> itens)
        {
            return itens.Sum(Calcular);
        }

        public static decimal DoItem(ItemPedido item)
        {
            return Calcular(item);
        }

        /// <summary>
        /// Products plus IPI plus ST, all in reais, times the quantity, rounded as TotalDoItem.
        /// The unit IPI is a percentage of the net price, or the amount itself for type "V". The
        /// item's ST rate is taken on net price + unit IPI + unit freight. Example: net 100, IPI
        /// 10%, freight 0, ST 5% and quantity 2 give (100 + 10 + 5.50) × 2 = 231.00.
        /// </summary>
        private static decimal Calcular(IItemPedido item)
        {
            var precoLiquidoEmReais = PrecoEmReal.Executar(item.PrecoFinal, item.CotacaoMoeda, item.ProdutoMoeda);
            var valorUnitarioDeIpi = ValorUnitarioDeIpi.Executar(precoLiquidoEmReais, item.ProdutoIPI.GetValueOrDefault(), item.ProdutoTipoIPI);
            var baseCalculoSt = precoLiquidoEmReais + valorUnitarioDeIpi + item.ValorFreteUnitario.GetValueOrDefault();
            var valorUnitarioDeSt = baseCalculoSt * item.ST.GetValueOrDefault() / 100;

            var total = (precoLiquidoEmReais + valorUnitarioDeIpi + valorUnitarioDeSt) * item.Quantidade;

            return CamposDoItemDoPedido.TotalDoItem.Arredondar(total);
        }
    }
}
