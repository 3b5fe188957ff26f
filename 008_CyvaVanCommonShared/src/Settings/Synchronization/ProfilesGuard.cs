/*
 * Serializes access to settings profiles across processes with one named Mutex. The Global prefix
 * makes it visible across sessions. The static constructor creates the mutex once per process,
 * Acquire blocks until the caller owns it, and Release must then be called on the same thread.
 * ProfilesGuardLock wraps the pair so a using block releases it on Dispose.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace CyvaVan.Common.Shared.Settings.Synchronization
{
    public static class ProfilesGuard
    {
        public const string MutexName = @"Global\ElmetecLinkSettingsProfilesMutex";

        private static Mutex mutex;

        static ProfilesGuard()
        {
            mutex = CreateGuardMutex();
        }

        public static void Acquire()
        {
            // When a previous owner ended without releasing, WaitOne throws
            // AbandonedMutexException but the calling thread already owns the mutex. The catch
            // releases that ownership and the loop waits again, so a normal WaitOne finally
            // succeeds.
            while (true)
            {
                try
                {
                    mutex.WaitOne();
                    break;
                }
                catch (AbandonedMutexException)
                {
                    // http://msdn.microsoft.com/en-us/library/system.threading.abandonedmutexexception.aspx
                    mutex.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Release profiles guard.
        /// </summary>
        public static void Release()
        {
            mutex.ReleaseMutex();
        }

        private static Mutex CreateGuardMutex()
        {
            MutexSecurity mutexSecurity = new MutexSecurity();
            // Grants full control to the world SID so processes running under other accounts can
            // open the same named mutex. The object is created unowned, and mutexCreated is not
            // used.
            mutexSecurity.AddAccessRule(new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null),
                                                            MutexRights.FullControl, AccessControlType.Allow));
            bool mutexCreated;
            return new Mutex(false, MutexName, out mutexCreated, mutexSecurity);
        }
    }

    internal class ProfilesGuardLock : IDisposable
    {
        internal ProfilesGuardLock()
        {
            ProfilesGuard.Acquire();
        }

        public void Dispose()
        {
            ProfilesGuard.Release();
        }
    }
}
