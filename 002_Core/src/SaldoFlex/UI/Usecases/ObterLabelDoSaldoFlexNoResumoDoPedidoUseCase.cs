/*
 * Chooses the label by sign: 12.5 reads "a creditar", -3 reads "a debitar", and zero gets the
 * plain label.
 */
namespace Core.SaldoFlex.UI.Usecases
{
    public static class ObterLabelDoSaldoFlexNoResumoDoPedidoUseCase
    {
        public static string Executar(decimal saldoFlex)
        {
            if (saldoFlex > decimal.Zero) return "Saldo flex a creditar";
            else if (saldoFlex < decimal.Zero) return "Saldo flex a debitar";
            else return "Saldo flex";
        }
    }
}
