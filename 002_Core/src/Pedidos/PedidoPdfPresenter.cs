/*
 * Builds the text of an item's discounts for the order PDF. It joins the item's own discounts with
 * the discounts of its policy and promotion rules, drops zero or negative values, and separates
 * each formatted value with " + ".
 */
using System.Linq;
using Core.PoliticasComerciais.DescontosEmLote;
using static Core.CasasDecimais.CamposDoItemDoPedido;

namespace Core.Pedidos
{
    public class PedidoPdfPresenter
    {

        public static string FormatarDescontos(IItemPedido item)
        {
            // Union removes rules that are equal under the default comparer, so a rule found in
            // both lists counts once. Distinct rules that carry the same discount still each add a
            // value.
            var descontos = item.RegrasItemPedidoPolitica
                .Union(item.RegrasItemPedidoPromocao)
                .Select(regra => regra.Desconto);

            // The item's own discounts come first, then the rule discounts. For example, own
            // discounts 5 and 0 plus one rule at 2 give the formatted 5 followed by " + " and the
            // formatted 2. The 0 is dropped.
            return string.Join(" + ", item.Descontos
                .Concat(descontos)
                .Where(desconto => desconto > 0)
                .Select(desconto => DescontoDePolitica.ApresentarComSimbolo(desconto)));
        }

    }
}
