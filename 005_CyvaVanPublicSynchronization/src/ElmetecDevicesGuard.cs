/*
 * Serializes device access across processes and sessions through one named global mutex, created
 * once in the static constructor. AcquireDevice blocks until the mutex is owned, and each call
 * needs a later ReleaseDevice on the same thread.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace CyvaVan.Public.Synchronization
{
  public static class ElmetecDevicesGuard
  {
    public const string MutexName = "Global\\ElmetecLinkReadWriteGuardMutex";
    private static Mutex mutex;

    static ElmetecDevicesGuard() => ElmetecDevicesGuard.mutex = ElmetecDevicesGuard.CreateGuardMutex();

    public static void AcquireDevice()
    {
      while (true)
      {
        try
        {
          ElmetecDevicesGuard.mutex.WaitOne();
        }
        catch (AbandonedMutexException ex)
        {
          // When this exception is thrown, the calling thread already owns the abandoned mutex, so
          // it releases it and waits again.
          ElmetecDevicesGuard.mutex.ReleaseMutex();
          continue;
        }
        break;
      }
    }

    public static void ReleaseDevice() => ElmetecDevicesGuard.mutex.ReleaseMutex();

    private static Mutex CreateGuardMutex()
    {
      MutexSecurity mutexSecurity = new MutexSecurity();
      // The rule for all users lets processes under any account open the same mutex.
      mutexSecurity.AddAccessRule(new MutexAccessRule((IdentityReference) new SecurityIdentifier(WellKnownSidType.WorldSid, (SecurityIdentifier) null), MutexRights.FullControl, AccessControlType.Allow));
      bool createdNew;
      return new Mutex(false, "Global\\ElmetecLinkReadWriteGuardMutex", out createdNew, mutexSecurity);
    }
  }
}
