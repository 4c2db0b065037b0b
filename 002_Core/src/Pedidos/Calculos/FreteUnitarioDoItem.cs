using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Calculos
{
    /// <summary>
    /// Share of the order freight per unit of one item, as returned by
    /// ObterValorFreteUnitarioDosItens.
    /// </summary>
    public class FreteUnitarioDoItem
    {
        public FreteUnitarioDoItem(IItemPedido item, decimal valor)
        {
            Item = item;
            Valor = valor;
        }

        public IItemPedido Item { get; }
        public decimal Valor { get; }

        /// <summary>
        /// The value computed for this very item object; null when the item was not in the list.
        /// </summary>
        public static decimal? ObterValor(List<FreteUnitarioDoItem> fretesUnitarios, IItemPedido item)
        {
            return fretesUnitarios.FirstOrDefault(frete => ReferenceEquals(frete.Item, item))?.Valor;
        }
    }
}
