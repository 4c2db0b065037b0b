/*
 * Builds the title and message for an order that cannot be generated for lack of balance. The
 * amounts are preformatted strings inserted as given.
 */
namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterMensagemDeSaldoFlexInsuficienteUseCase
    {
        public static Resultado Executar(string saldoFlexNecessario, string saldoAtual)
        {
            return new Resultado()
            {
                Titulo = "Não é possível gerar o pedido",
                Mensagem = $"Saldo flex insuficiente. Para gerar este pedido você deve ter {saldoFlexNecessario} de saldo disponível. O saldo atual é de {saldoAtual}."
            };
        }

        public class Resultado
        {
            public string Titulo { get; set; }
            public string Mensagem { get; set; }
        }
    }
}
