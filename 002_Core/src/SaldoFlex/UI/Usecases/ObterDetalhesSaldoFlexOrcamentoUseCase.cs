/*
 * Fills the quote flex dialog, in the same steps as the catalog version: refresh totals, then read
 * the current, total and projected balances.
 */
using Core.Pedidos;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI.Usecases
{
    public class ObterDetalhesSaldoFlexOrcamentoUseCase
    {
        public static DialogDetalhesSaldoFlexOrcamentoViewState Executar(IPedido pedido)
        {
            // Must precede the reads below; it mutates the order's item and total flex when the
            // creator has flex access.
            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedido);
            
            var empresaId = pedido.EmpresaID;

            return new DialogDetalhesSaldoFlexOrcamentoViewState
            {
                SaldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(empresaId, pedido.RepresentadaID, pedido.CriadorID),
                SaldoTodosItens = Pedidos.Calculos.ObterTotalSaldoFlexNoPedidoUseCase.Executar(pedido),
                SaldoPrevisto = ObterSaldoFlexPrevistoAposGerarPedidoUseCase.Executar(pedido)
            };
        }
    }
}
