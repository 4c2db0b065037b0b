/*
 * Composes the message for a cancellation blocked by the seller's balance, showing the required
 * amount, the creator's name and the creator's current balance.
 */
using Core.Colaboradores;
using Core.Pedidos;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterMensagemDeSaldoInsuficienteAoCancelarPedidoUseCase
    {
        public static string Executar(IPedido pedido)
        {
            // The required amount is derived from the pedido's seller discount total and then
            // formatted.
            string saldoFlexFormatado = ObterSaldoFlexFormatadoUseCase.Executar(
                ObterSaldoFlexUsandoTotalDeDescontosDoVendedorUseCase.Executar(pedido));

            // If no collaborator is found, the name is null and the message keeps a blank where
            // the name would be.
            string nomeDoVendedor = ColaboradorService.ObterColaborador(pedido.CriadorID)?.Nome;
            string saldoAtual = ObterSaldoFlexFormatadoUseCase.Executar(
                        ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID, pedido.CriadorID));

            return $"Para cancelar este pedido o vendedor {nomeDoVendedor} deve ter {saldoFlexFormatado} de saldo disponível. O saldo atual é de {saldoAtual}.";
        }
    }
}
