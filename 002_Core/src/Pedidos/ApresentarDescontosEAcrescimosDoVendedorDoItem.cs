/*
 * Builds the text that shows an order item's seller discounts and surcharges: each discount gets a
 * leading "-", each surcharge a leading "+", and the value itself is formatted by
 * DescontoDoVendedor.ApresentarComSimbolo. Discounts come first and surcharges second. Values
 * inside each group are joined by three spaces. The same three spaces go between the two groups
 * only when both groups have text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Core.CasasDecimais.CamposDoItemDoPedido;
using Core.Infraestrutura;
using Core.PoliticasComerciais;
using DescontoDePolitica = Core.PoliticasComerciais.DescontoDePolitica;

namespace Core.Pedidos
{
    public static class ApresentarDescontosEAcrescimosDoVendedorDoItem
    {
        /// <summary>
        /// One separator serves two places: between values of the same group and between the
        /// discount group and the surcharge group.
        /// </summary>
        private const string _espacamentoEntreValores = "   ";
        
        public static string Executar(IItemPedido item)
        {
            // A null or empty list returns an empty string before the Where calls run, since
            // LINQ's Where throws on a null source.
            if (item.Descontos == null || item.Descontos.None())
            {
                return string.Empty;
            }

            return ApresentarDescontosEAcrescimos(item);
        }
        
        private static string ApresentarDescontosEAcrescimos(IItemPedido item)
        {
            var descontosFormatados = ObterDescontosFormatados(item);
            var acrescimosFormatados = ObterAcrescimosFormatados(item);

            var espacamento = ObterEspacamentoEntreOsDescontosEAcrescimos(descontosFormatados, acrescimosFormatados);

            return string.Join(espacamento, new List<string>
            {
                descontosFormatados,
                acrescimosFormatados
            });
        }
        
        /// <summary>
        /// With only discounts, joining "-x" and "" with an empty separator gives "-x" and no
        /// trailing spaces. With both groups, the result is "-x   +y".
        /// </summary>
        private static string ObterEspacamentoEntreOsDescontosEAcrescimos(string descontosFormatados, string acrescimosFormatados)
        {
            if (descontosFormatados.Any() && acrescimosFormatados.Any())
            {
                return _espacamentoEntreValores;
            }
            
            return string.Empty;
        }
        
        private static string ObterDescontosFormatados(IItemPedido item)
        {
            var descontosFormatados = item.Descontos
                .Where(DescontoDePolitica.EhDesconto)
                .Select(ApresentarDescontoComSinalDeNegativo);

            return string.Join(_espacamentoEntreValores, descontosFormatados);
        }
        
        private static string ObterAcrescimosFormatados(IItemPedido item)
        {
            var acrescimosFormatados = item.Descontos
                .Where(DescontoDePolitica.EhAcrescimo)
                .Select(ApresentarAcrescimoComSinalDePositivo);

            return string.Join(_espacamentoEntreValores, acrescimosFormatados);
        }

        private static string ApresentarDescontoComSinalDeNegativo(decimal desconto)
        {
            return "-" + DescontoDoVendedor.ApresentarComSimbolo(desconto);
        }

        private static string ApresentarAcrescimoComSinalDePositivo(decimal acrescimo)
        {
            // The "+" sign is written by hand, so only the value's magnitude goes to the
            // formatter.
            var acrescimoPositivo = Math.Abs(acrescimo);
            return "+" + DescontoDoVendedor.ApresentarComSimbolo(acrescimoPositivo);
        }
    }
}
