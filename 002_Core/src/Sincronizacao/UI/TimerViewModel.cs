/*
 * Counts elapsed seconds for display, raising TempoAtualizado on each tick. IniciarTemporizador
 * resets the time, drops any running subscription and subscribes to a one-second interval.
 * FinalizarTemporizador and Dispose stop it.
 */
using System;
using System.Reactive.Linq;
using System.Threading;

namespace Core.Sincronizacao.UI
{
    public class TimerViewModel : IDisposable
    {
        public TimeSpan Tempo { get; private set; } = TimeSpan.Zero;
        private IDisposable _timerSubscription;
        public event EventHandler TempoAtualizado;

        /// <summary>
        /// The "c" format renders e.g. 65 seconds as 00:01:05.
        /// </summary>
        public string TempoFormatado => Tempo.ToString("c");

        public void IniciarTemporizador()
        {
            // Raises the event with zero before the old subscription is disposed and the new one
            // starts.
            ReverterParaEstadoInicial();
            FinalizarTemporizador();
            ObservarTimer();
        }

        public void FinalizarTemporizador()
        {
            _timerSubscription?.Dispose();
        }

        private void ReverterParaEstadoInicial()
        {
            Tempo = TimeSpan.Zero;
            InvocarTempoAtualizado();
        }

        private void InvocarTempoAtualizado()
        {
            TempoAtualizado?.Invoke(this, EventArgs.Empty);
        }

        private void ObservarTimer()
        {
            var observable = Observable.Interval(TimeSpan.FromSeconds(1))
                .Select(seconds => Tempo = TimeSpan.FromSeconds(seconds));

            // When a synchronization context exists, event handlers run on it; otherwise they run
            // on the timer's thread.
            if(SynchronizationContext.Current != null)
            {
                observable = observable.ObserveOn(SynchronizationContext.Current);
            }

            // The handle is kept so that the next start or a stop can dispose it.
            _timerSubscription = observable.Subscribe(_ => InvocarTempoAtualizado());
        }

        public void Dispose()
        {
            FinalizarTemporizador();
        }
    }
}
