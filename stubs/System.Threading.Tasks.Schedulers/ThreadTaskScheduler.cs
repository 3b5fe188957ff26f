// Stand-in for System.Threading.Tasks.Schedulers.ThreadTaskScheduler (outside library, not served by any registry here).
// Only what 013 DevicesMonitor uses: new(), use as a TaskScheduler, Dispose. Each task gets a thread of its own.
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace System.Threading.Tasks.Schedulers
{
    public sealed class ThreadTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly ConcurrentDictionary<Task, Thread> running = new ConcurrentDictionary<Task, Thread>();
        private volatile bool disposed;

        protected override void QueueTask(Task task)
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(ThreadTaskScheduler));
            }

            var thread = new Thread(() =>
            {
                try
                {
                    TryExecuteTask(task);
                }
                finally
                {
                    running.TryRemove(task, out _);
                }
            }) { IsBackground = true, Name = nameof(ThreadTaskScheduler) };
            running[task] = thread;
            thread.Start();
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return !taskWasPreviouslyQueued && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return running.Keys;
        }

        public void Dispose()
        {
            disposed = true;
        }
    }
}
