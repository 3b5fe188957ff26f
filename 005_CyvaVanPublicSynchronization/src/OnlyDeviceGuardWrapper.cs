using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace CyvaVan.Common
{
  /// <summary>
  /// A lock of one device, named by its path: every wrapper made for the same path shares it, so
  /// only one exchange with that device runs at a time in this process.
  /// </summary>
  public class OnlyDeviceGuardWrapper : IDisposable
  {
    private static readonly ConcurrentDictionary<string, SemaphoreSlim> deviceLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
    private readonly SemaphoreSlim deviceLock;
    private int held;

    public OnlyDeviceGuardWrapper(string devicePath)
    {
      deviceLock = deviceLocks.GetOrAdd(devicePath ?? string.Empty, _ => new SemaphoreSlim(1, 1));
    }

    public void Wait()
    {
      deviceLock.Wait();
      Interlocked.Increment(ref held);
    }

    public async Task WaitAsync()
    {
      await deviceLock.WaitAsync();
      Interlocked.Increment(ref held);
    }

    public void Release()
    {
      Interlocked.Decrement(ref held);
      deviceLock.Release();
    }

    /// <summary>
    /// Gives up what this wrapper still holds, so the device stays free for the wrappers made after it.
    /// </summary>
    public void Dispose()
    {
      int count = Interlocked.Exchange(ref held, 0);
      if (count > 0)
      {
        deviceLock.Release(count);
      }
    }
  }
}
