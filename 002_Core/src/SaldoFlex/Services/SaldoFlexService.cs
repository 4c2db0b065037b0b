/*
 * Builds the view states for the saldo flex detail dialogs. For a pedido, the given total is
 * wrapped unchanged. For an orcamento, the collaborator's current balance is fetched and the order
 * total is added to project the balance after the sale.
 */
using Core.SaldoFlex.UI;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.Services
{
    public class SaldoFlexService : ISaldoFlexService
    {
        public DialogDetalhesSaldoFlexPedidoViewState ObterViewStateDetalhesSaldoFlexPedido(decimal totalSaldoFlex)
        {
            return new DialogDetalhesSaldoFlexPedidoViewState()
            {
                Saldo = totalSaldoFlex,
                Tipo = DialogDetalhesSaldoFlexPedidoViewState.SaldoTipo.Pedido
            };
        }

        public DialogDetalhesSaldoFlexOrcamentoViewState ObterViewStateDetalhesSaldoFlexOrcamento(
            int empresaId, int representadaId, int colaboradorId, decimal totalSaldoFlex)
        {
            decimal saldoFlexAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(empresaId, representadaId, colaboradorId);
            // Example: a current balance of 100 and an order total of -30 project a balance of 70.
            decimal saldoFlexPrevisto = saldoFlexAtual + totalSaldoFlex;

            return new DialogDetalhesSaldoFlexOrcamentoViewState() 
            { 
                SaldoAtual = saldoFlexAtual,
                SaldoTodosItens = totalSaldoFlex,
                SaldoPrevisto = saldoFlexPrevisto
            };
        }
    }
}
