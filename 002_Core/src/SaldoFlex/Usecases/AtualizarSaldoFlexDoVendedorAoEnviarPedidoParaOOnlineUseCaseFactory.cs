/*
 * Wires the send-time balance update with default gateway-backed dependencies.
 */
using Core.Pedidos;

namespace Core.SaldoFlex.Usecases
{
    public static class AtualizarSaldoFlexDoVendedorAoEnviarPedidoParaOOnlineUseCaseFactory
    {
        public static AtualizarSaldoFlexDoVendedorAoEnviarPedidoParaOOnlineUseCase Make()
        {
            return new AtualizarSaldoFlexDoVendedorAoEnviarPedidoParaOOnlineUseCase(
                PossuiAcessoAoSaldoFlexUseCaseFactory.Make(),
                ContaCorrenteGateway.Make());
        }
    }
}
