/*
 * Adds a retrying wrapper to IDeviceControl. A control request is re-sent after a 100 ms pause
 * until it completes, and the last exception is rethrown once five attempts have failed.
 */
using System;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Devices.Zalvivo.Core;
using NLog;

namespace CyvaVan.Service.Common.Utils
{
    public static class DeviceControlExtentions
    {
        private static readonly NLog.Logger Logger = LogManager.GetCurrentClassLogger();
        private static readonly TimeSpan WaitInterval = TimeSpan.FromMilliseconds(100);
        private const int RetriesCount = 5;

        public static async Task ProcessDeviceRequest(this IDeviceControl device, DeviceCommunicationData data)
        {
            int tryCount = 0;

            while (true)
            {
                try
                {
                    await device.ProcessControlData(data);

                    break;
                }
                catch (Exception ex)
                {
                    tryCount++;
                    // FlextronicsMaxTriesCountExceeded failures still count toward the limit but
                    // are not logged.
                    if (!(ex is FlextronicsMaxTriesCountExceeded))
                    {
                        Logger.Warn("Exception of type {0} occured (try {1} of {2}) {3} {4}", ex.GetType(), tryCount, RetriesCount, Environment.NewLine, ex.ToString());
                    }

                    // Example: attempts 1 to 4 fail and each is followed by a delay; the fifth
                    // failure rethrows the caught exception with its original stack trace, and no
                    // delay follows it.
                    if (tryCount == RetriesCount)
                        throw;
                }

                // Milliseconds is only the millisecond component, which equals the full interval
                // here because it is under one second.
                Logger.Debug("Sleeping for {0} milliseconds", WaitInterval.Milliseconds);

                await Task.Delay(WaitInterval);
            }
        }
    }
}
