// Stand-in for System.Threading.Tasks.Schedulers.QueuedTaskScheduler (outside library, not served by any registry here).
// Only what 013 DevicesMonitor uses: new(), use as a TaskScheduler, Dispose. Tasks run one at a time, in queue order,
// on one dedicated thread.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace System.Threading.Tasks.Schedulers
{
    public sealed class QueuedTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly BlockingCollection<Task> tasks = new BlockingCollection<Task>();
        private readonly Thread thread;

        public QueuedTaskScheduler()
        {
            thread = new Thread(Run) { IsBackground = true, Name = nameof(QueuedTaskScheduler) };
            thread.Start();
        }

        public override int MaximumConcurrencyLevel => 1;

        private void Run()
        {
            foreach (var task in tasks.GetConsumingEnumerable())
            {
                TryExecuteTask(task);
            }
        }

        protected override void QueueTask(Task task)
        {
            tasks.Add(task);
        }

        // Inlining is allowed only on the queue's own thread, so the one-at-a-time order holds.
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return Thread.CurrentThread == thread && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return tasks.ToArray();
        }

        public void Dispose()
        {
            tasks.CompleteAdding();
        }
    }
}
