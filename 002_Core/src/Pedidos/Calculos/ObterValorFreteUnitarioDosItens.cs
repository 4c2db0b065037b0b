using System.Collections.Generic;
using System.Linq;
using Core.CasasDecimais;

namespace Core.Pedidos.Calculos
{
    /// <summary>
    /// Splits the order freight over the items, with the rule of
    /// ModeloPedido.ObterValorFreteUnitarioDoItem.
    /// </summary>
    public class ObterValorFreteUnitarioDosItens
    {
        public static ObterValorFreteUnitarioDosItens Make()
        {
            return new ObterValorFreteUnitarioDosItens();
        }

        /// <summary>
        /// Freight per unit is the item's share of the products total, times the freight, divided
        /// by its quantity, rounded as ValorFreteUnitario. Example: item total 300 of 1000, freight
        /// 50, quantity 10 gives 0.3 × 50 / 10 = 1.5. Zero quantity, zero products total or no
        /// freight gives 0.
        /// </summary>
        public List<FreteUnitarioDoItem> Executar(IPedido pedido)
        {
            var itens = pedido.Itens;
            var totalEmProdutos = ObterTotalEmProdutos.DosItens(itens);

            return itens
                .Select(item => new FreteUnitarioDoItem(item, ObterValorFreteUnitarioDoItem(item, totalEmProdutos, pedido.ValorFrete)))
                .ToList();
        }

        private static decimal ObterValorFreteUnitarioDoItem(IItemPedido item, decimal totalEmProdutos, decimal? valorFrete)
        {
            if (item.Quantidade == 0)
                return 0;

            if (totalEmProdutos == 0)
                return 0;

            if (!valorFrete.HasValue)
                return 0;

            var valor = ObterTotalEmProdutos.CalcularSemArredondar(item) / totalEmProdutos * valorFrete.Value / item.Quantidade;

            return CamposDoItemDoPedido.ValorFreteUnitario.Arredondar(valor);
        }
    }
}
