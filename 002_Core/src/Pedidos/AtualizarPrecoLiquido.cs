/*
 * Works out an item's net price from the selected table price and a list of percentage
 * adjustments. All discounts are applied first, then all surcharges. Each value is rounded by
 * DescontoDoVendedor.Arredondar and then compounded onto the running price. A result at or below
 * zero is clamped to zero; any other result is rounded by PrecoLiquido.Arredondar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Core.CasasDecimais.CamposDoItemDoPedido;
using Core.PoliticasComerciais;
using DescontoDePolitica = Core.PoliticasComerciais.DescontoDePolitica;

namespace Core.Pedidos
{
    public static class AtualizarPrecoLiquido
    {
        public static decimal Executar(decimal precoDaTabelaSelecionada, List<decimal> descontosEAcrescimos)
        {
            decimal precoLiquido = precoDaTabelaSelecionada;

            // The order matters because every step works on the price left by the step before.
            // Example: 100 with a discount of 10 and a surcharge of 10 becomes 100 − 10 = 90, then
            // 90 + 9 = 99, not 100.
            precoLiquido = CalcularPrecoLiquidoComOsDescontos(precoLiquido, descontosEAcrescimos);
            precoLiquido = CalcularPrecoLiquidoComOsAcrescimos(precoLiquido, descontosEAcrescimos);
            
            // A single discount above 100 can push the price negative. Example: 100 with a
            // discount of 150 gives 100 − 150 = −50, which comes back as 0.
            if (precoLiquido <= 0)
            {
                return decimal.Zero;
            }
            
            return PrecoLiquido.Arredondar(precoLiquido);
        }
        
        private static decimal CalcularPrecoLiquidoComOsAcrescimos(decimal precoLiquido, List<decimal> descontosEAcrescimos)
        {
            var acrescimos = descontosEAcrescimos
                .Where(DescontoDePolitica.EhAcrescimo)
                .Select(DescontoDoVendedor.Arredondar);
            
            foreach (decimal acrescimo in acrescimos)
            {
                // A zero entry would change nothing, so it is skipped.
                if (acrescimo != decimal.Zero)
                {
                    precoLiquido += CalcularDescontoOuAcrescimo(precoLiquido, acrescimo);
                }
            }

            return precoLiquido;
        }
        private static decimal CalcularPrecoLiquidoComOsDescontos(decimal precoLiquido, List<decimal> descontosEAcrescimos)
        {
            var descontos = descontosEAcrescimos
                .Where(DescontoDePolitica.EhDesconto)
                .Select(DescontoDoVendedor.Arredondar);
            
            foreach (decimal desconto in descontos)
            {
                if (desconto != decimal.Zero)
                {
                    precoLiquido -= CalcularDescontoOuAcrescimo(precoLiquido, desconto);
                }
            }

            return precoLiquido;
        }

        /// <summary>
        /// Returns a percentage of the current price, using the magnitude only. Example: price 200
        /// and 5 gives 10. The caller's += or -= decides the direction.
        /// </summary>
        private static decimal CalcularDescontoOuAcrescimo(decimal preco, decimal descontoOuAcrescimo)
        {
            return preco * Math.Abs(descontoOuAcrescimo) * 0.01m;
        }
    }
}
