/*
 * Maps a projected balance to a state by sign: negative is Debito, positive is Credito and zero is
 * Neutro.
 */
namespace Core.SaldoFlex.Usecases
{
    public static class ObterEstadoDoSaldoPrevistoUsecase
    {
        public static EstadoSaldoFlex Executar(decimal saldoPrevisto)
        {
            if (saldoPrevisto < 0)
            {
                return EstadoSaldoFlex.Debito;
            }

            if (saldoPrevisto > 0)
            {
                return EstadoSaldoFlex.Credito;
            }

            return EstadoSaldoFlex.Neutro;
        }
    }
}
