/*
 * Measures profitability as the markup of the final price over the item's minimum price, where a
 * higher markup gives a better band. An item without a non-zero minimum price gets Indefinida on
 * its own and is left out of averages.
 */
namespace Core.Pedidos.Rentabilidade
{
    public class RentabilidadePorPrecoMinimoEntity : RentabilidadeEntity
    {
        private readonly IConfiguracaoRentabilidadeStruct configuracao;

        public RentabilidadePorPrecoMinimoEntity(IConfiguracaoRentabilidadeStruct configuracaoRentabilidade)
        {
            configuracao = configuracaoRentabilidade;
        }

        public override RentabilidadeEnum FaixaDeRentabilidade(IItemPedido itemPedido)
        {
            try
            {
                var percentualDeRentabilidade = PercentualDeRentabilidade(itemPedido);
                return FaixaDeRentabilidade(percentualDeRentabilidade);
            }

            catch (PercentualDeRentabilidadeInexistenteException)
            {
                return RentabilidadeEnum.Indefinida;
            }
        }

        /// <summary>
        /// Thresholds are lower bounds checked from best to worst, so they must descend. With Otimo
        /// 20, Bom 10 and Regular 0, a markup of 15 is Bom and a markup of -5 is Ruim.
        /// </summary>
        public override RentabilidadeEnum FaixaDeRentabilidade(decimal percentualDeRentabilidade)
        {
            if (percentualDeRentabilidade >= configuracao.FaixaOtimo)
                return RentabilidadeEnum.Otimo;

            if (percentualDeRentabilidade >= configuracao.FaixaBom)
                return RentabilidadeEnum.Bom;

            if (percentualDeRentabilidade >= configuracao.FaixaRegular)
                return RentabilidadeEnum.Regular;

            return RentabilidadeEnum.Ruim;
        }

        public override decimal PercentualDeRentabilidade(IItemPedido itemPedido)
        {
            // GetValueOrDefault turns a null minimum into 0, so both a missing and a zero minimum
            // throw here instead of dividing by zero below.
            if (itemPedido.PrecoMinimo.GetValueOrDefault() != 0)
                return PercentualDeRentabilidade(itemPedido.PrecoFinal, itemPedido.PrecoMinimo.Value);

            throw new PercentualDeRentabilidadeInexistenteException();
        }

        public override decimal PercentualDeRentabilidade(decimal precoFinal, decimal precoBase)
        {
            // Example: a final price of 110 over a minimum of 100 gives 11000/100-100 = 10, and a
            // final price of 90 gives -10.
            return (precoFinal * 100M) / precoBase - 100M;
        }

        protected override decimal ObterPrecoBase(IItemPedido item)
        {
            if (item.PrecoMinimo != null && item.PrecoMinimo != 0)
                return item.PrecoMinimo.Value;

            throw new PrecoBaseInexistenteParaCalculoDePercentualDeRentabilidadeMediaException(item.PedidoID);
        }

        protected override decimal ObterPrecoLiquido(IItemPedido item)
        {
            return item.PrecoFinal;
        }
    }
}
