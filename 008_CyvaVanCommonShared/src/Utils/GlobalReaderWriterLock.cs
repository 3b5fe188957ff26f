/*
 * Wraps a named semaphore of count one in the Global namespace, so there is one holder at a time
 * across all processes and sessions on the machine, readers included. AcquireLock blocks until the
 * lock is free and returns an object whose Dispose releases it; the lock is not re-entrant, so
 * taking it again before disposing blocks forever.
 */
using System;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;

namespace CyvaVan.Common.Shared.Utils
{
    public class GlobalReaderWriterLock : IDisposable
    {
        private readonly Semaphore globalLock;

        public GlobalReaderWriterLock(string name)
        {        
            bool createdNew;
            // Everyone (the World SID) gets full control so processes under other accounts can
            // open the same semaphore.
            SecurityIdentifier sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var semaphoreAccessRule = new SemaphoreAccessRule(sid, SemaphoreRights.FullControl, AccessControlType.Allow);
            SemaphoreSecurity semaphoreSecurity = new SemaphoreSecurity();
            semaphoreSecurity.AddAccessRule(semaphoreAccessRule);
            globalLock = new Semaphore(1, 1, String.Format("Global\\{0}", name + "_readerLock"), out createdNew, semaphoreSecurity);     
        }

        public IDisposable AcquireLock()
        {
            globalLock.WaitOne();
            return new DisposableAction(() => globalLock.Release());
        }

        public void Dispose()
        {
            globalLock.Dispose();
        }

        private class DisposableAction : IDisposable
        {
            private readonly Action actOnDispose;
            public DisposableAction(Action action)
            {
                actOnDispose = action;
            }
            public void Dispose()
            {
                actOnDispose();
            }
        }
    }
}
