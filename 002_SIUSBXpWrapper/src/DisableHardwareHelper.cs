/*
 * Retries DisableHardware.RestartDevices for one device path up to five times and stops at the
 * first Success. It returns the last result, so when all attempts fail the caller gets the final
 * failure code. No time limit applies; the static dictionary only counts calls per path for the
 * log line.
 */
using System.Collections.Generic;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;

namespace SiUSBXpWrapper
{
    internal static class DisableHardwareHelper
    {
        private const int MaxCount = 5;
        private static Dictionary<string, int> resetCountDictionary = new Dictionary<string, int>();
        private static ILog logger = typeof(DisableHardware).CreateLogger();
        
        internal static DisableDeviceResult RestartDevices(string devicePath)
        {
            if (!resetCountDictionary.ContainsKey(devicePath))
            {
                resetCountDictionary[devicePath] = 0;
            }
            resetCountDictionary[devicePath]++;

            // Replaced by the first attempt's result, since the loop always runs at least once.
            var result = DisableDeviceResult.UnknownError;
            for (var i = 0; i < MaxCount; i++)
            {
                logger.Error($"Trying to restart devices({devicePath}). Attempt #{i + 1} of {MaxCount}");
                result = DisableHardware.RestartDevices(devicePath);
                if (result == DisableDeviceResult.Success)
                {
                    break;
                }
            }

            logger.Error($"TOTAL COUNT OF RESTARTS OF DEVICES({devicePath}) IS {resetCountDictionary[devicePath]}");

            return result;
        }
    }
}
