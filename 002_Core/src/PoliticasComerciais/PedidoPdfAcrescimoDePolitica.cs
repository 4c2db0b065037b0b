/*
 * Builds the surcharge text for an order item on the PDF. It gathers the surcharges from the
 * item's policy rules first and then from its legacy discounts, keeping only negative values. It
 * then formats their absolute values as policy-discount percentages and joins them with " + ".
 */
using Core.CasasDecimais;
using Core.Pedidos;
using Core.PoliticasComerciais.DescontosEmLote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais {
    public class PedidoPdfAcrescimoDePolitica {
        public static string Label => "Acrésc.";

        public static string ObterAcrescimosFormatadosDoItem(ItemPedido item) {
            // An item with no surcharge yields an empty string, since string.Join over an empty
            // sequence returns "".
            return string.Join(" + ", ObterAcrescimosAplicadosNoItem(item));
        }

        private static IEnumerable<string> ObterAcrescimosAplicadosNoItem(ItemPedido item) {
            var acrescimosDasRegrasDePolitica = item.RegrasItemPedidoPolitica.Select(regra => regra.Desconto).Where(PoliticasComerciaisServices.EhAcrescimo).Where(AcrescimoFoiPreenchido);
            var acrescimosLegados = item.Descontos.Where(PoliticasComerciaisServices.EhAcrescimo).Where(AcrescimoFoiPreenchido);

            return acrescimosDasRegrasDePolitica.Concat(acrescimosLegados).Select(FormatarPercentual);
        }

        /// <summary>
        /// A surcharge counts as filled only when it is negative, so zero is dropped. For example,
        /// rule values -2 and -3 are shown as 2 and 3, each formatted with its symbol and joined as
        /// "a + b".
        /// </summary>
        private static bool AcrescimoFoiPreenchido(decimal acrescimo) => acrescimo < 0;

        private static string FormatarPercentual(decimal valor) => CamposDoItemDoPedido.DescontoDePolitica.ApresentarComSimbolo(Math.Abs(valor));
    }
}
