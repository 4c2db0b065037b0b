/*
 * Runs a Task without awaiting it at the call site. One method lets a fault escape through an
 * async void method; the other catches it and logs it through DevLogGateway.
 */
using Core.Infraestrutura.Utils;
using System;
using System.Threading.Tasks;

namespace Core.Infraestrutura
{
    public static class TaskExceptions
    {
        /// <summary>
        /// With async void, an exception from the awaited task is raised on the captured
        /// synchronization context or the thread pool. The caller cannot catch it.
        /// </summary>
        public async static void ExecutarOuExplodir(this Task @this)
        {
            await @this;
        }

        public static void TentarExecutar(this Task @this)
        {
            // The returned task is discarded. Faults are caught and logged inside
            // ExecutarOuLogarAsync rather than reaching the caller.
            ExecutarOuLogarAsync(@this);
        }

        public async static Task ExecutarOuLogarAsync(Task task)
        {
            try
            {
                // Await rethrows the task's first inner exception, which is what gets logged.
                await task;
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }
    }
}
