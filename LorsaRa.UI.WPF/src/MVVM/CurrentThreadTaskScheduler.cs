/*
 * Runs each task synchronously on the thread that queues or inlines it, so no task is ever left
 * pending. That is why GetScheduledTasks is always empty and the concurrency level is 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorsaRa.UI.WPF.MVVM
{
    /// <summary>
    /// Represents a scheduler that executes tasks on the current thread.
    /// </summary>
    public sealed class CurrentThreadTaskScheduler : TaskScheduler
    {
        protected override void QueueTask(Task task)
        {
            TryExecuteTask(task);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return Enumerable.Empty<Task>();
        }

        public override int MaximumConcurrencyLevel { get { return 1; } }
    }
}
