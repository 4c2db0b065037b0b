/*
 * Awaits a task and swallows cancellation, including TaskCanceledException, which derives from
 * OperationCanceledException. Any other exception still propagates. When the task is canceled, the
 * generic overload returns valorPadrao, which is default(T) unless given.
 */
using System.Threading.Tasks;

namespace Core.Infraestrutura.Threading.Tasks
{
    public static class TaskExtensions
    {
        public static async Task IgnorarCancelationToken(this Task task)
        {
            try
            {
                await task;
            }
            catch (System.OperationCanceledException)
            {
                // Não faz nada.
            }
        }

        public async static Task<T> IgnorarCancelationToken<T>(this Task<T> task, T valorPadrao = default)
        {
            try
            {
                return await task;
            }
            catch (System.OperationCanceledException)
            {
                // Não faz nada.
                return valorPadrao;
            }
        }
    }
}
