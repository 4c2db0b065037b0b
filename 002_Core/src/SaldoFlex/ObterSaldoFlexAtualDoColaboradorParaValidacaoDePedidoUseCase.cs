/*
 * Flex balance used to validate an order: the collaborator's current balance, less that order's
 * own flex when the order is already generated.
 */
using Core.Pedidos;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex
{
    public static class ObterSaldoFlexAtualDoColaboradorParaValidacaoDePedidoUseCase
    {
        public static decimal Executar(int pedidoID)
        {
            var pedido = PedidoService.ObterPedido(pedidoID);
            // Throws ContaCorrenteInexistenteException when the creator has no flex account.
            var saldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID);

            if (!pedido.Gerado)
            {
                return saldoAtual;
            }

            return saldoAtual - ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedido);
        }
    }
}
