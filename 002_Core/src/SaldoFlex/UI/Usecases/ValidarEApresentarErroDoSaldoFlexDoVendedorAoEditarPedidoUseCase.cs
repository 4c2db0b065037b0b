/*
 * Checks the seller's saldo flex for an edited order and returns true when it is valid, in which
 * case the presenter is not called. On failure it fetches the creator's current balance and builds
 * the edit message. It then shows that message through the presenter and returns false.
 */
using Core.Pedidos;
using Core.SaldoFlex.UI.Presenters;
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI.Usecases
{
    public static class ValidarEApresentarErroDoSaldoFlexDoVendedorAoEditarPedidoUseCase
    {
        public static bool Executar(ISaldoFlexInsuficientePresenter presenter, IPedido pedido)
        {
            ValidarSaldoFlexDoVendedorParaOPedidoUseCase.Resultado resultado = ValidarSaldoFlexDoVendedorParaOPedidoUseCase
                .Executar(pedido);

            if (resultado.Valido) return true;

            // The current balance is fetched only on the failure path, since it is needed for the
            // message alone.
            decimal saldoAtual = ObterSaldoFlexAtualDoColaboradorUseCase.Executar(pedido.EmpresaID,
                                                                                  pedido.RepresentadaID,
                                                                                  pedido.CriadorID);

            ObterMensagemDeSaldoFlexInsuficienteParaEditarPedidoUseCase.Resultado resultadoMensagem =
                ObterMensagemDeSaldoFlexInsuficienteParaEditarPedidoUseCase.Executar(resultado.SaldoFlexNecessario,
                                                                                     saldoAtual);

            presenter.Apresentar(resultadoMensagem.Titulo, resultadoMensagem.Mensagem);
            return false;
        }
    }
}
