/*
 * Variant of the add-discounts check in which the new discounts replace the item's own discounts
 * instead of joining them, so the simulated item and its price ignore item.Descontos. All the
 * checks and the classification come from the base class.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Rentabilidade
{
    public class ValidarBloqueioDeRentabilidadeRuimAoSubstituirDescontosNoPedidoUsecase : ValidarBloqueioDeRentabilidadeRuimAoAdicionarDescontosNoPedidoUsecase
    {
        public ValidarBloqueioDeRentabilidadeRuimAoSubstituirDescontosNoPedidoUsecase(IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter,
            PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase,
            IPedidoGateway pedidoGateway,
            IItemPedidoGateway itemPedidoGateway,
            IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway) 
            : base(presenter, permiteVisualizarRentabilidadeUsecase, pedidoGateway, itemPedidoGateway, configuracaoRentabilidadeGateway)
        {
        }

        /// <summary>
        /// Policy and promotion discounts still apply on top of the replacing discounts.
        /// </summary>
        protected override decimal ObterPrecoDoItem(IItemPedido item, List<decimal> descontos)
        {
            var descontosDoItem = descontos.Concat(item.DescontosDePoliticas).Concat(item.DescontosDePromocoes).ToList();
            return descontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(item.ProdutoPrecoTabela, descontosDoItem);
        }

        /// <summary>
        /// Returns the caller's list itself, not a copy; with existing discounts [5] and new
        /// discounts [10], the simulated item carries only [10].
        /// </summary>
        protected override List<decimal> ObterDescontos(IItemPedido item, List<decimal> novosDescontos)
        {
            return novosDescontos;
        }
    }
}
