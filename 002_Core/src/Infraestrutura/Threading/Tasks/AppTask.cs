/*
 * Runs work on a configurable scheduler. Each overload calls Task.Factory.StartNew with
 * DenyChildAttach and the optional token. When TaskScheduler is null, it falls back to the default
 * thread-pool scheduler.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Infraestrutura.Threading.Tasks
{
    public static class AppTask
    {
        /// <summary>
        /// Static and shared by all callers. Setting it, for example to a
        /// DeterministicTaskScheduler, changes where every later Run executes.
        /// </summary>
        public static TaskScheduler? TaskScheduler { get; set; }

        public static async Task Run(Action action, CancellationToken? cancellationToken = null)
        {
            // If the token is already canceled before the task starts, the returned task is
            // canceled and the await throws. The token does not stop an action that is already
            // running.
            await Task.Factory.StartNew(
                action,
                cancellationToken ?? CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler ?? System.Threading.Tasks.TaskScheduler.Default);
        }

        public static async Task<T> Run<T>(Func<T> func, CancellationToken? cancellationToken = null)
        {
            return await Task.Factory.StartNew(
                func,
                cancellationToken ?? CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler ?? System.Threading.Tasks.TaskScheduler.Default);
        }

        public static async Task Run(Func<Task> func, CancellationToken? cancellationToken = null)
        {
            // StartNew with a Func<Task> returns Task<Task>. The first await waits for the
            // delegate to return its task, and the second waits for that task to finish.
            await await Task.Factory.StartNew(
                func,
                cancellationToken ?? CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler ?? System.Threading.Tasks.TaskScheduler.Default);
        }

        public static async Task<T> Run<T>(Func<Task<T>> func, CancellationToken? cancellationToken = null)
        {
            return await await Task.Factory.StartNew(
                func,
                cancellationToken ?? CancellationToken.None,
                TaskCreationOptions.DenyChildAttach,
                TaskScheduler ?? System.Threading.Tasks.TaskScheduler.Default);
        }
    }
}
