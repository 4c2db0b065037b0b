/*
 * Fills the catalog quote dialog. It refreshes the order's item and total flex first, then reads
 * the current, total and projected balances.
 */
using Core.Pedidos;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterDetalhesSaldoFlexCatalogoOrcamentoUseCase
    {
        public static DialogDetalhesSaldoFlexCatalogoOrcamentoViewState Executar(IPedido pedido)
        {
            // Must run before the reads below, which use the totals it writes onto the order;
            // without flex access it writes nothing and the stored totals are used.
            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedido);

            return new DialogDetalhesSaldoFlexCatalogoOrcamentoViewState
            {
                SaldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID),
                SaldoTodosItens = Pedidos.Calculos.ObterTotalSaldoFlexNoPedidoUseCase.Executar(pedido),
                SaldoPrevisto = ObterSaldoFlexPrevistoAposGerarPedidoUseCase.Executar(pedido)
            };
        }
    }
}
