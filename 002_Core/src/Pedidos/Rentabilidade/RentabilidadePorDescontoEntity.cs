/*
 * Measures profitability as a discount percentage, where a smaller discount gives a better band.
 * For a single item the percentage comes from DescontoEntity. For averages the net price is
 * rebuilt from the table price and all discounts, and the table price serves as the base.
 */
using Core.Pedidos.Calculos.Descontos;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Rentabilidade
{
    public class RentabilidadePorDescontoEntity : RentabilidadeEntity
    {
        private readonly IConfiguracaoRentabilidadeStruct configuracao;

        public RentabilidadePorDescontoEntity(IConfiguracaoRentabilidadeStruct configuracaoRentabilidade)
        {
            configuracao = configuracaoRentabilidade;
        }

        public override RentabilidadeEnum FaixaDeRentabilidade(IItemPedido itemPedido)
        {
            var percentualDeRentabilidade = PercentualDeRentabilidade(itemPedido);
            return FaixaDeRentabilidade(percentualDeRentabilidade);
        }

        /// <summary>
        /// Thresholds are upper bounds checked from best to worst, so they must ascend. With Otimo
        /// 5, Bom 10 and Regular 15, a discount of 8 is Bom and a discount of 20 is Ruim.
        /// </summary>
        public override RentabilidadeEnum FaixaDeRentabilidade(decimal percentualDeRentabilidade)
        {
            if (percentualDeRentabilidade <= configuracao.FaixaOtimo)
                return RentabilidadeEnum.Otimo;

            if (percentualDeRentabilidade <= configuracao.FaixaBom)
                return RentabilidadeEnum.Bom;

            if (percentualDeRentabilidade <= configuracao.FaixaRegular)
                return RentabilidadeEnum.Regular;

            return RentabilidadeEnum.Ruim;
        }

        public override decimal PercentualDeRentabilidade(IItemPedido itemPedido)
        {
            return new DescontoEntity().CalcularDescontoDoItem(itemPedido);
        }

        public override decimal PercentualDeRentabilidade(decimal precoFinal, decimal precoBase)
        {
            // ObterPercentualDeDesconto turns the summed net and table totals from the average
            // into one discount percentage.
            return ObterPercentualDeDesconto.Executar(precoFinal, precoBase);
        }

        protected override decimal ObterPrecoBase(IItemPedido item)
        {
            return item.ProdutoPrecoTabela;
        }

        protected override decimal ObterPrecoLiquido(IItemPedido item)
        {
            // With no item discounts the stored final price is used as it is. Otherwise the item,
            // promotion and policy discounts are combined and applied to the table price.
            if(item.Descontos.Any())
            {
                var descontoEntity = new DescontoEntity();
                var descontoSomado = descontoEntity.SomarPercentuaisDeDesconto(ObterTodosOsDescontos(item));
                return descontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(item.ProdutoPrecoTabela, descontoSomado);
            }

            return item.PrecoFinal;
        }

        private List<decimal> ObterTodosOsDescontos(IItemPedido item)
        {
            return item.Descontos
                .Concat(item.DescontosDePromocoes)
                .Concat(item.DescontosDePoliticas)
                .ToList();
        }
    }
}
