/*
 * View data for the catalog quote flex details dialog, filled by
 * ObterDetalhesSaldoFlexCatalogoOrcamentoUseCase.
 */
using Core.Pedidos;

namespace Core.SaldoFlex.UI
{
    public class DialogDetalhesSaldoFlexCatalogoOrcamentoViewState
    {
        public decimal SaldoAtual { get; set; }
        public decimal SaldoTodosItens { get; set; }
        public decimal SaldoPrevisto { get; set; }
        public StatusDoPedido StatusDoPedido { get; set; }
    }
}
