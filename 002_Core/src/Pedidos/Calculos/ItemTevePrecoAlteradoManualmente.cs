/*
 * Treats an item as hand-priced when its final price differs from the table price and it has no
 * discounts, promotion rules or policy rules.
 */
using System.Linq;
using Core.PoliticasComerciais;

namespace Core.Pedidos.Calculos
{
    public static class ItemTevePrecoAlteradoManualmente
    {
        public static bool Executar(IItemPedido item)
        {
            return item.PrecoFinal != item.ProdutoPrecoTabela &&
                   !item.Descontos.Any() &&
                   !item.RegrasItemPedidoPromocao.Any() &&
                   !item.RegrasItemPedidoPolitica.Any();
        }
    }
}
