/*
 * Builds the title and message for an order blocked from going to the online system for lack of
 * balance. The amounts arrive as preformatted strings and are inserted exactly as given.
 */
namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterMensagemDeSaldoFlexInsuficienteAoEnviarParaOnlineUseCase
    {
        public static Resultado Executar(string saldoFlexNecessario,
            string saldoAtual)
        {
            return new Resultado()
            {
                Titulo = "Não é possível enviar o pedido para o sistema online",
                Mensagem = $"Saldo flex insuficiente. Para gerar este pedido você deve ter {saldoFlexNecessario} de saldo disponível. O saldo atual é de {saldoAtual}."
            };
        }

        /// <summary>
        /// Unlike the sibling use cases' Resultado classes, this is a struct, so it is copied on
        /// assignment.
        /// </summary>
        public struct Resultado
        {
            public string Titulo { get; set; }
            public string Mensagem { get; set; }
        }
    }
}
