/*
 * A single-threaded scheduler that runs queued tasks synchronously on the thread that queues them.
 * QueueTask appends the task and, unless a drain is already in progress, drains the list until it
 * is empty. Tasks queued during a drain, such as continuations, are picked up by the same loop
 * instead of starting a nested drain.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Infraestrutura.Threading.Tasks
{
    public class DeterministicTaskScheduler : TaskScheduler
    {
        private readonly List<Task> scheduledTasks;
        private bool isRunning;

        public DeterministicTaskScheduler()
        {
            scheduledTasks = new List<Task>();
        }

        protected override void QueueTask(Task task)
        {
            scheduledTasks.Add(task);

            if (isRunning)
            {
                return;
            }

            RunTasksUntilIdle();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            TryExecuteTask(task);
            return false;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return scheduledTasks;
        }

        /// <summary>
        /// Reports one, matching the one-at-a-time execution in RunPendingTasks.
        /// </summary>
        public override int MaximumConcurrencyLevel => 1;

        public IEnumerable<Task> ScheduledTasks => scheduledTasks;

        public void RunTasksUntilIdle()
        {
            isRunning = true;

            while (scheduledTasks.Any())
            {
                RunPendingTasks();
            }

            isRunning = false;
        }

        public void RunPendingTasks()
        {
            // Iterates a snapshot, so tasks added while these run wait for the next pass of the
            // RunTasksUntilIdle loop. Each task is removed after it runs.
            foreach (var task in scheduledTasks.ToArray())
            {
                TryExecuteTask(task);
                scheduledTasks.Remove(task);
            }
        }
    }
}
