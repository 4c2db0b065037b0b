/*
 * Base class for the two profitability methods. Subclasses supply the per-item percentages, the
 * band thresholds and the net and base prices used in averages. MediaPercentualDeRentabilidade is
 * shared: it weights each item by its quantity and hands the totals to the subclass percentage
 * formula.
 */
using System.Collections.Generic;

namespace Core.Pedidos.Rentabilidade
{
    public abstract class RentabilidadeEntity
    {
        #region Abstract Members

        public abstract RentabilidadeEnum FaixaDeRentabilidade(IItemPedido itemPedido);
        public abstract RentabilidadeEnum FaixaDeRentabilidade(decimal percentualDeRentabilidade);
        public abstract decimal PercentualDeRentabilidade(IItemPedido itemPedido);
        public abstract decimal PercentualDeRentabilidade(decimal precoFinal, decimal precoBase);

        protected abstract decimal ObterPrecoLiquido(IItemPedido item);
        protected abstract decimal ObterPrecoBase(IItemPedido item);

        #endregion

        public decimal MediaPercentualDeRentabilidade(List<IItemPedido> itens)
        {
            var precoLiquidoDosItens = 0.0m;
            var precoTabelaDosItens = 0.0m;

            foreach (var item in itens)
            {
                try
                {
                    precoLiquidoDosItens += (ObterPrecoLiquido(item) * item.Quantidade);
                    precoTabelaDosItens += (ObterPrecoBase(item) * item.Quantidade);
                }

                catch (PrecoBaseInexistenteParaCalculoDePercentualDeRentabilidadeMediaException)
                {
                    // ObterPrecoLiquido has already added this item's net price, so it is taken
                    // back out. In the minimum-price method, the only one shown that throws here,
                    // the net price is PrecoFinal, so the two cancel. Example: item A with final
                    // 12, minimum 10 and quantity 2, plus item B with final 5 and no minimum, give
                    // net 24+5-5=24 and base 20, so (24*100)/20-100 = 20.
                    precoLiquidoDosItens -= (item.PrecoFinal * item.Quantidade);
                    continue;
                }
            }

            if (precoLiquidoDosItens == 0 || precoTabelaDosItens == 0)
                throw new PercentualDeRentabilidadeMediaInexistenteException();

            return PercentualDeRentabilidade(precoLiquidoDosItens, precoTabelaDosItens);
        }
    }
}
