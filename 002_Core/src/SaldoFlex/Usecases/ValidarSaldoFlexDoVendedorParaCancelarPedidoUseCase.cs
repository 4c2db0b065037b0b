/*
 * Tells whether a generated order can be cancelled given its creator's flex. It blocks only when
 * the order holds positive flex that exceeds the creator's current balance.
 */
using Core.Pedidos;

namespace Core.SaldoFlex.Usecases
{
    public static class ValidarSaldoFlexDoVendedorParaCancelarPedidoUseCase
    {
        public static bool Executar(Pedido pedido)
        {
            // Returns true for orders not generated, without any account lookup.
            if (!pedido.Gerado)
            {
                return true;
            }

            if (!PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID))
            {
                return true;
            }

            var saldoFlexDoPedido = ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedido.TotalSaldoFlex);
            // Zero or negative order flex always allows cancelling.
            if (saldoFlexDoPedido <= 0)
            {
                return true;
            }

            var saldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID);
            // E.g. current 40 against order flex 50 gives -10, so false; current 60 gives 10, so
            // true.
            if (saldoAtual - saldoFlexDoPedido >= 0)
            {
                return true;
            }

            return false;
        }
    }
}
