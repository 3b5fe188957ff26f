/*
 * Ties the device guard to a using scope: construction waits for it, Dispose releases it.
 */
using System;

namespace CyvaVan.Public.Synchronization
{
  public class ElmetecDevicesGuardLock : IDisposable
  {
    public ElmetecDevicesGuardLock() => ElmetecDevicesGuard.AcquireDevice();

    public void Dispose() => ElmetecDevicesGuard.ReleaseDevice();
  }
}
