using System.Collections.Generic;
using System.Linq;
using Core.CasasDecimais;

namespace Core.Pedidos.Calculos
{
    /// <summary>
    /// Net price of an item from its table price and its seller, promotion and policy
    /// percentages, as in ModeloItemPedido.PrecoLiquidoCalculado.
    /// </summary>
    public static class ObterPrecoLiquidoDoItem
    {
        /// <summary>
        /// A price changed by hand (see ItemTevePrecoAlteradoManualmente) is kept; otherwise the
        /// price is rebuilt from ProdutoPrecoTabela, so callers that want the discounts applied to
        /// the table price reset PrecoFinal first.
        /// </summary>
        public static decimal Executar(IItemPedido item)
        {
            if (ItemTevePrecoAlteradoManualmente.Executar(item))
                return CamposDoItemDoPedido.PrecoLiquido.Arredondar(item.PrecoFinal);

            return Executar(item.ProdutoPrecoTabela, item.Descontos, item.DescontosDePromocoes, item.DescontosDePoliticas);
        }

        /// <summary>
        /// All percentages compound into one (negative ones are surcharges) and are applied to the
        /// price; the result is clamped at zero and rounded as PrecoLiquido. Example: 100 with 10
        /// and 5 gives 100 × 0.9 × 0.95 = 85.50.
        /// </summary>
        public static decimal Executar(decimal preco, IEnumerable<decimal> descontosDoVendedor, IEnumerable<decimal> descontosDePromocoes, IEnumerable<decimal> descontosDePoliticas)
        {
            var percentualDeDesconto = new DescontoEntity().SomarPercentuaisDeDesconto(
                descontosDoVendedor
                    .Concat(descontosDePromocoes)
                    .Concat(descontosDePoliticas)
                    .ToList());

            var precoLiquido = preco * (1 - percentualDeDesconto / 100);

            if (precoLiquido <= 0)
                return decimal.Zero;

            return CamposDoItemDoPedido.PrecoLiquido.Arredondar(precoLiquido);
        }
    }
}
