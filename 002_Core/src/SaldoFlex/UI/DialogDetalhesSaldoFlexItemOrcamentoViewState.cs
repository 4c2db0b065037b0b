/*
 * View data for the item flex details dialog: current balance, the other items' flex, this item's
 * flex and the projected balance.
 */
using Core.Pedidos;

namespace Core.SaldoFlex.UI
{
    public class DialogDetalhesSaldoFlexItemOrcamentoViewState
    {
        public decimal SaldoAtual { get; set; }
        public decimal SaldoDosDemaisItens { get; set; }
        public decimal SaldoDoItem { get; set; }
        public decimal SaldoPrevisto { get; set; }
        public StatusDoPedido StatusDoPedido { get; set; }
    }
}
