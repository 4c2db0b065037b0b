/*
 * Turns flex balances into currency text, with an optional plus sign for credits.
 */
using Core.CasasDecimais;

namespace Core.SaldoFlex.Usecases
{
    public static class ObterSaldoFlexFormatadoUseCase
    {
        public static string Executar(decimal saldoFlex)
        {
            return ApresentarValorMonetarioComMoeda.Executar(saldoFlex, "0", 2);
        }

        public static string ExecutarComSinalPositivo(decimal saldoFlex)
        {
            // Only positive values get the "+ " prefix; zero and negatives are formatted as is.
            if (ObterEstadoDoSaldoPrevistoUsecase.Executar(saldoFlex) == EstadoSaldoFlex.Credito)
            {
                return $"+ {Executar(saldoFlex)}";
            }

            return Executar(saldoFlex);
        }
    }
}
