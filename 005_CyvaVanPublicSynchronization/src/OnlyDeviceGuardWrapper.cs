using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace CyvaVan.Common
{
  /// <summary>
  /// A lock of one device, named by its path: every wrapper made for the same path shares it, so
  /// only one exchange with that device runs at a time in this process.
  /// </summary>
  public class OnlyDeviceGuardWrapper
  {
    private static readonly ConcurrentDictionary<string, SemaphoreSlim> deviceLocks = new ConcurrentDictionary<string, SemaphoreSlim>();
    private readonly SemaphoreSlim deviceLock;

    public OnlyDeviceGuardWrapper(string devicePath)
    {
      deviceLock = deviceLocks.GetOrAdd(devicePath ?? string.Empty, _ => new SemaphoreSlim(1, 1));
    }

    public void Wait() => deviceLock.Wait();

    public Task WaitAsync() => deviceLock.WaitAsync();

    public void Release() => deviceLock.Release();
  }
}
