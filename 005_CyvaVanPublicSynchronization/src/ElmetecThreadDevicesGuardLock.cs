using System;
using System.Collections.Concurrent;
using System.Threading;
using CyvaVan.Public.Synchronization;

namespace CyvaVan.Common
{
  /// <summary>
  /// Holds the cross-process devices guard (ElmetecDevicesGuard) for as long as the lock lives.
  /// The lock may be released on another thread than the one that took it (it is kept in fields
  /// across awaits), while a mutex belongs to the thread that took it; so one guard thread takes
  /// and releases the mutex, and the threads of this process queue on a semaphore.
  /// </summary>
  public sealed class ElmetecThreadDevicesGuardLock : IDisposable
  {
    private static readonly SemaphoreSlim processLock = new SemaphoreSlim(1, 1);
    private static BlockingCollection<Action> guardThreadWork;
    private static readonly object staticsLock = new object();
    private int disposed;

    public ElmetecThreadDevicesGuardLock()
    {
      processLock.Wait();
      using (var acquired = new ManualResetEventSlim())
      {
        GetGuardThreadWork().Add(() =>
        {
          ElmetecDevicesGuard.AcquireDevice();
          acquired.Set();
        });
        acquired.Wait();
      }
    }

    public void Dispose()
    {
      if (Interlocked.Exchange(ref disposed, 1) == 1)
        return;
      using (var released = new ManualResetEventSlim())
      {
        GetGuardThreadWork().Add(() =>
        {
          ElmetecDevicesGuard.ReleaseDevice();
          released.Set();
        });
        released.Wait();
      }
      processLock.Release();
    }

    /// <summary>Ends the guard thread; called when the service stops.</summary>
    public static void DisposeStatics()
    {
      lock (staticsLock)
      {
        guardThreadWork?.CompleteAdding();
        guardThreadWork = null;
      }
    }

    private static BlockingCollection<Action> GetGuardThreadWork()
    {
      lock (staticsLock)
      {
        if (guardThreadWork == null)
        {
          var work = new BlockingCollection<Action>();
          var thread = new Thread(() =>
          {
            foreach (Action action in work.GetConsumingEnumerable())
              action();
          });
          thread.IsBackground = true;
          thread.Name = "ElmetecDevicesGuard";
          thread.Start();
          guardThreadWork = work;
        }
        return guardThreadWork;
      }
    }
  }
}
