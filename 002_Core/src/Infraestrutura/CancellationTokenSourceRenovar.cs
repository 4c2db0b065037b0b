/*
 * Cancels and disposes a cancellation source and returns a fresh one, so callers can write source
 * = source.Renovar() to drop pending work.
 */
using System;
using System.Threading;

namespace Core.Infraestrutura
{
    public static class CancellationTokenSourceRenovar
    {
        public static CancellationTokenSource Renovar(this CancellationTokenSource @this)
        {
            CancelarTokenDeCancelamento(@this);

            return new CancellationTokenSource();
        }

        public static void CancelarTokenDeCancelamento(this CancellationTokenSource @this)
        {
            try
            {
                // The null-conditional calls make a null source a no-op. Cancelling an already
                // disposed source throws ObjectDisposedException, which is swallowed.
                @this?.Cancel();
                @this?.Dispose();
            }
            catch (ObjectDisposedException) { }
        }
    }
}
