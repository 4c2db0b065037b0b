/*
 * Combines discount percentages by compounding them and applies the result to prices.
 * CalcularDescontoDoItem gathers an item's manual, promotion and policy discounts; when the item
 * has none, it derives a percentage from the item's prices instead.
 */
using Core.Pedidos.Calculos.Descontos;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos
{
    public class DescontoEntity
    {
        /// <summary>
        /// Applies each percentage in turn to a base of 100 and returns what was taken away. For 10
        /// and 5 this gives 100 × 0.9 × 0.95 = 85.5, so the result is 14.5, not 15. Null or empty
        /// input gives 0, and a negative entry raises the total: -10 alone gives -10.
        /// </summary>
        public decimal SomarPercentuaisDeDesconto(List<decimal> descontos)
        {
            decimal percentualDeDescontos = 100;

            if (descontos != null)
            {
                foreach (decimal desconto in descontos)
                {
                    percentualDeDescontos *= 1 - (desconto / 100);
                }
            }                

            return 100 - percentualDeDescontos;
        }

        public decimal CalcularPrecoAPartirDoPercentualDeDesconto(decimal preco, decimal percentualDeDesconto)
        {
            // Zero skips the arithmetic. Otherwise, 200 at 14.5% gives 200 − 29 = 171.
            if (percentualDeDesconto == decimal.Zero)
                return preco;

            return preco - ((preco * percentualDeDesconto) / 100);
        }

        public decimal CalcularPrecoAPartirDoPercentualDeDesconto(decimal preco, List<decimal> descontos)
        {
            decimal percentualDeDesconto = this.SomarPercentuaisDeDesconto(descontos);

            return CalcularPrecoAPartirDoPercentualDeDesconto(preco, percentualDeDesconto);
        }

        public decimal CalcularDescontoDoItem(IItemPedido item)
        {
            List<decimal> descontos = item.Descontos ?? new List<decimal>();
            // Concat needs both the promotion and the policy lists to be non-null. A null
            // Descontos, by contrast, is replaced with an empty list.
            List<decimal> descontosPromocoes = item.DescontosDePromocoes.Concat(item.DescontosDePoliticas).ToList();
            if (descontos.Any() || descontosPromocoes.Any())
            {
                return this.SomarPercentuaisDeDesconto(descontos.Concat(descontosPromocoes).ToList());
            }
            else
            {
                return ObterPercentualDeDesconto.Executar(item.PrecoFinal, item.ProdutoPrecoTabela);
            }
        }

        public decimal CalcularSomenteOsDescontoDePromocaoDoItem(IItemPedido item)
        {
            List<decimal> descontosPromocoes = item.DescontosDePromocoes.ToList();
            if (descontosPromocoes.Any())
            {
                return SomarPercentuaisDeDesconto(descontosPromocoes);
            }
            return decimal.Zero;
        }
    }
}
