/*
 * View data for the quote flex details dialog, filled by ObterDetalhesSaldoFlexOrcamentoUseCase.
 */
using Core.Pedidos;

namespace Core.SaldoFlex.UI
{
    public class DialogDetalhesSaldoFlexOrcamentoViewState
    {
        public decimal SaldoAtual { get; set; }
        public decimal SaldoTodosItens { get; set; }
        public decimal SaldoPrevisto { get; set; }
        public StatusDoPedido StatusDoPedido { get; set; }
    }
}
