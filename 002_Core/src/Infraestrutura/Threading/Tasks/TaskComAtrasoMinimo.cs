/*
 * Makes a task take at least a given time. The stopwatch starts when the extension is called, and
 * after the task completes the remaining time is awaited. With a 500 ms minimum, a task finishing
 * in 200 ms waits 300 ms more, while one taking 700 ms returns at once.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Core.Infraestrutura.Threading.Tasks
{
    public static class TaskComAtrasoMinimo
    {
        public static async Task<T> ComAtrasoMinimo<T>(this Task<T> @this, TimeSpan atrasoMinimo)
        {
            await ((Task)@this).ComAtrasoMinimo(atrasoMinimo);
            return await @this;
        }

        public static async Task ComAtrasoMinimo(this Task @this, TimeSpan atrasoMinimo)
        {
            var timer = Stopwatch.StartNew();
            await @this;
            var tempoRestante = atrasoMinimo - timer.Elapsed;
            if (tempoRestante.TotalMilliseconds <= 0d)
            {
                return;
            }

            await Task.Delay(tempoRestante);
        }
    }
}
