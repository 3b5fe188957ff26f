using System;

namespace CyvaVan.Module.PlatinumDevices.Common.EMF8Reboot
{
    /// <summary>
    /// Decides when the USB bridge (EFM8) and the controller (XMC) are rebooted. The transport
    /// counts failed writes and reads in a row, the data processor counts unreadable replies in a
    /// row; once one of them reaches its limit the handler's reboot sequence runs and the counters
    /// start again. Reboots are spaced at least MinRebootIntervalMs apart unless forced.
    /// </summary>
    internal class EFM8Reboot
    {
        private const int MaxStatusExceptions = 3;

        private const int MaxIOExceptions = 3;

        private const int MinRebootIntervalMs = 10000;

        private readonly PlatinumDeviceHidCommunicationHandler handler;

        private readonly object rebootLocker = new object();

        private DateTime lastReboot = DateTime.MinValue;

        private bool isRebooting;

        public EFM8Reboot(PlatinumDeviceHidCommunicationHandler handler)
        {
            this.handler = handler;
        }

        public int StatusExceptionCounter { get; set; }

        public int ReadingExceptionCounter { get; set; }

        public int WritingExceptionCounter { get; set; }

        /// <summary>
        /// Called by the transport after each exchange, while it holds the device guard.
        /// </summary>
        public bool TryReboot(bool withGuard, PlatinumDeviceSequenceCounter sequenceCounter)
        {
            return TryReboot(withGuard, false, PlatinumDeviceDataProcessor.DefaultAtomicId, sequenceCounter);
        }

        public bool TryReboot(bool withGuard, bool force, int atomicId, PlatinumDeviceSequenceCounter sequenceCounter)
        {
            lock (rebootLocker)
            {
                // The reboot steps talk to the device through the same transport, whose failures
                // call back here; those calls must not start a second sequence.
                if (isRebooting || !IsRebootNeeded())
                {
                    return false;
                }

                if (!force && (DateTime.Now - lastReboot).TotalMilliseconds < MinRebootIntervalMs)
                {
                    return false;
                }

                isRebooting = true;
            }

            try
            {
                return handler.RebootEFM8(withGuard, atomicId, sequenceCounter);
            }
            finally
            {
                lock (rebootLocker)
                {
                    lastReboot = DateTime.Now;
                    StatusExceptionCounter = 0;
                    ReadingExceptionCounter = 0;
                    WritingExceptionCounter = 0;
                    isRebooting = false;
                }
            }
        }

        private bool IsRebootNeeded()
        {
            return StatusExceptionCounter >= MaxStatusExceptions
                || ReadingExceptionCounter >= MaxIOExceptions
                || WritingExceptionCounter >= MaxIOExceptions;
        }
    }
}
