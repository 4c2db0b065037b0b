/*
 * Formats the required and current decimal balances and composes the message shown when an order
 * edit is blocked by insufficient saldo flex.
 */
using Core.SaldoFlex.Usecases;

namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterMensagemDeSaldoFlexInsuficienteParaEditarPedidoUseCase
    {
        public static Resultado Executar(decimal saldoFlexNecessario, decimal saldoFlexAtual)
        {
            // Both amounts go through the same formatter, so they read alike in the message.
            string saldoFlexNecessarioFormatado = ObterSaldoFlexFormatadoUseCase.Executar(saldoFlexNecessario);
            string saldoFlexAtualFormatado = ObterSaldoFlexFormatadoUseCase.Executar(saldoFlexAtual);

            return new Resultado()
            {
                Titulo = "Saldo Flex insuficiente",
                Mensagem = $"Para alterar este pedido o vendedor deve ter {saldoFlexNecessarioFormatado} de saldo disponível. O saldo atual é de {saldoFlexAtualFormatado}."
            };
        }

        public class Resultado
        {
            public string Titulo { get; set; }
            public string Mensagem { get; set; }
        }
    }
}
