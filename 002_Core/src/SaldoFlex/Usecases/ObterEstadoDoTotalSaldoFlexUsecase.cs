/*
 * Same sign mapping applied to an order's total flex; zero yields Neutro.
 */
namespace Core.SaldoFlex.Usecases
{
    public static class ObterEstadoDoTotalSaldoFlexUsecase
    {
        public static EstadoSaldoFlex Executar(decimal totalSaldoFlex)
        {
            if (totalSaldoFlex < 0)
            {
                return EstadoSaldoFlex.Debito;
            }

            if (totalSaldoFlex > 0)
            {
                return EstadoSaldoFlex.Credito;
            }

            return EstadoSaldoFlex.Neutro;
        }
    }
}
