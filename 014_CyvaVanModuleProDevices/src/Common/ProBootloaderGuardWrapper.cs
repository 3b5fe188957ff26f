/*
 * Pairs a bootloader with a thread-devices guard lock created when the wrapper is constructed.
 * Init attaches the bootloader and returns the same wrapper for chaining. Dispose closes the
 * bootloader if one was set, and the finally block disposes the lock even if Close throws.
 */
using System;
using CyvaVan.Common;

namespace CyvaVan.Module.ProDevices.Common
{
    internal class ProBootloaderGuardWrapper<T> : IDisposable where T : IProBootloader
    {
        public ProBootloaderGuardWrapper()
        {
            guardLock = new ElmetecThreadDevicesGuardLock();
        }

        public T Bootloader => bootloader;

        public ProBootloaderGuardWrapper<T> Init(T bootloader)
        {
            this.bootloader = bootloader;
            return this;
        }

        public void Dispose()
        {
            try
            {
                if (Bootloader != null)
                {
                    Bootloader.Close();
                }
            }
            finally
            {
                guardLock.Dispose();
            }
        }

        private readonly ElmetecThreadDevicesGuardLock guardLock;
        private T bootloader;
    }
}
