using System.Linq;
using Core.CasasDecimais;
using Core.Infraestrutura.Database;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.Pedidos.Calculos
{
    /// <summary>
    /// Flex balance an item moves, worked out from the item alone, with the rule of
    /// ModeloItemPedido.SaldoFlex. Negative means the item consumes balance.
    /// </summary>
    public static class ObterTotalSaldoFlexNoItem
    {
        /// <summary>
        /// The unit amount given away times the quantity, rounded as TotalSaldoFlex, converted to
        /// reais and with the sign flipped. Example: a unit discount of 2 and a quantity of 5 at
        /// rate 1 give -10.
        /// </summary>
        public static decimal Executar(IItemPedido item)
        {
            var descontoUnitario = ObterDescontoUnitario(item);
            var saldoFlex = ArredondarCampo.Executar(CamposEnum.TotalSaldoFlex, descontoUnitario * item.Quantidade);

            return -PrecoEmReal.Executar(saldoFlex, item.CotacaoMoeda, item.ProdutoMoeda);
        }

        private static decimal ObterDescontoUnitario(IItemPedido item)
        {
            // For a manual price the whole gap between table and net price counts.
            if (ItemTevePrecoAlteradoManualmente.Executar(item))
                return item.ProdutoPrecoTabela - item.PrecoFinal;

            var descontoEntity = new DescontoEntity();

            // Promotions are applied first and do not count; the policy and seller percentages
            // are taken on this reduced price.
            var precoLiquido = descontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(
                item.ProdutoPrecoTabela, item.DescontosDePromocoes.ToList());

            decimal descontoDasPoliticas = 0;

            foreach (var regraItemPedido in item.RegrasItemPedidoPolitica)
            {
                // Each policy applies to the price left by the previous one; all of them lower the
                // base, but only those marked MovimentaSaldoFlex count.
                var descontoDePolitica = precoLiquido * regraItemPedido.Desconto / 100;
                precoLiquido -= descontoDePolitica;

                if (MovimentaSaldoFlex(regraItemPedido))
                    descontoDasPoliticas += descontoDePolitica;
            }

            // Seller discounts (and surcharges, which give balance back) on the price after
            // promotions and policies.
            var descontoDoVendedor = precoLiquido * descontoEntity.SomarPercentuaisDeDesconto(item.Descontos) / 100;

            return descontoDasPoliticas + descontoDoVendedor;
        }

        /// <summary>
        /// The rule is not kept in the item's stored JSON, so it is read by id when missing, as
        /// RegraItemPedidoGatewaySQLite does.
        /// </summary>
        private static bool MovimentaSaldoFlex(IRegraItemPedido regraItemPedido)
        {
            if (regraItemPedido.Regra != null)
                return regraItemPedido.Regra.MovimentaSaldoFlex;

            return MobileBD.bd.GetItem<Regra>(regraItemPedido.RegraID)?.MovimentaSaldoFlex ?? false;
        }
    }
}
