/*
 * Limits how many thread-pool workers run this scheduler's tasks at once. QueueTask appends each
 * task to a shared linked list and, when a slot is free, counts it and starts a worker through
 * ProcessarTarefasPendentes. The list and the running count are both guarded by locking the list
 * itself. A thread-static flag marks worker threads, so inlining can happen there without taking a
 * new slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Infraestrutura
{
    /// <summary>
    /// Scheduler over the thread pool that runs at most maxDegreeOfParallelism tasks at a time, in
    /// the order they were queued; with 1 the tasks run one after the other.
    /// </summary>
    public class LimitedConcurrencyLevelTaskScheduler : TaskScheduler
    {
        /// <summary>
        /// Per thread, so only a pool thread inside this scheduler's worker loop sees true.
        /// </summary>
        [ThreadStatic]
        private static bool _threadAtualEstaProcessandoTarefas;

        private readonly LinkedList<Task> _tarefas = new LinkedList<Task>();
        private readonly int _maximoDeTarefasSimultaneas;
        /// <summary>
        /// Workers started and not yet finished; changed only under the list's lock and never above
        /// the maximum.
        /// </summary>
        private int _tarefasEmExecucao;

        public LimitedConcurrencyLevelTaskScheduler(int maxDegreeOfParallelism)
        {
            if (maxDegreeOfParallelism < 1) throw new ArgumentOutOfRangeException(nameof(maxDegreeOfParallelism));
            _maximoDeTarefasSimultaneas = maxDegreeOfParallelism;
        }

        public sealed override int MaximumConcurrencyLevel => _maximoDeTarefasSimultaneas;

        protected sealed override void QueueTask(Task task)
        {
            lock (_tarefas)
            {
                _tarefas.AddLast(task);
                // With every slot busy the task only waits in the list for a running worker.
                // Example: maximum 2 with two workers running, a third task starts no new worker.
                if (_tarefasEmExecucao < _maximoDeTarefasSimultaneas)
                {
                    ++_tarefasEmExecucao;
                    ProcessarTarefasPendentes();
                }
            }
        }

        /// <summary>
        /// One pool worker drains the queue until it is empty, then gives its slot back.
        /// </summary>
        private void ProcessarTarefasPendentes()
        {
            ThreadPool.UnsafeQueueUserWorkItem(_ =>
            {
                _threadAtualEstaProcessandoTarefas = true;
                try
                {
                    while (true)
                    {
                        Task tarefa;
                        lock (_tarefas)
                        {
                            if (_tarefas.Count == 0)
                            {
                                // The slot is returned under the same lock that saw the list
                                // empty, so a task queued right after finds a free slot.
                                --_tarefasEmExecucao;
                                break;
                            }
                            tarefa = _tarefas.First.Value;
                            _tarefas.RemoveFirst();
                        }
                        // Runs outside the lock, so other threads can queue or dequeue meanwhile.
                        TryExecuteTask(tarefa);
                    }
                }
                finally
                {
                    _threadAtualEstaProcessandoTarefas = false;
                }
            }, null);
        }

        /// <summary>
        /// Inline only on a thread already running this scheduler's tasks, so the limit holds.
        /// </summary>
        protected sealed override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            if (!_threadAtualEstaProcessandoTarefas) return false;
            // A queued task is taken out of the list first, so a worker cannot also run it.
            if (taskWasPreviouslyQueued && !TryDequeue(task)) return false;
            return TryExecuteTask(task);
        }

        protected sealed override bool TryDequeue(Task task)
        {
            lock (_tarefas) return _tarefas.Remove(task);
        }

        protected sealed override IEnumerable<Task> GetScheduledTasks()
        {
            bool travou = false;
            try
            {
                // Only tries the lock, so the call never waits; when another thread holds it,
                // NotSupportedException is thrown instead.
                Monitor.TryEnter(_tarefas, ref travou);
                if (travou) return _tarefas.ToArray();
                throw new NotSupportedException();
            }
            finally
            {
                if (travou) Monitor.Exit(_tarefas);
            }
        }
    }
}
