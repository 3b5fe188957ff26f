/*
 * Limits how often one device path can be restarted. A burst of up to five
 * DisableHardware.RestartDevices attempts runs only when at least sixty minutes have passed since
 * the recorded start of the last failed burst. The static dictionaries, keyed by devicePath, share
 * this state across all callers: one holds that start time and the other counts bursts. A
 * successful attempt sets the time back to DateTime.MinValue, so the next call may restart at
 * once.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;

namespace SiUSBXpWrapper
{
    internal static class DisableHardwareCountHelper
    {
        private const int MaxCount = 5;
        private const int MinutesLimit = 60;
        private static Dictionary<string, DateTime> lastResetDictionary = new Dictionary<string, DateTime>();
        private static Dictionary<string, int> resetCountDictionary = new Dictionary<string, int>();
        private static ILog logger = typeof(DisableHardware).CreateLogger();

        internal static void RestartDevices(string devicePath)
        {
            if (!lastResetDictionary.ContainsKey(devicePath))
            {
                // MinValue makes the first call for a path always pass the time check.
                lastResetDictionary[devicePath] = DateTime.MinValue;
            }

            if (!resetCountDictionary.ContainsKey(devicePath))
            {
                resetCountDictionary[devicePath] = 0;
            }

            // Example: a burst at 10:00 failed all five attempts; a call at 10:45 sees 45 minutes,
            // under 60, so the else branch logs that 15 minutes remain.
            if ((DateTime.Now - lastResetDictionary[devicePath]).TotalMinutes >= MinutesLimit)
            {
                lastResetDictionary[devicePath] = DateTime.Now;
                resetCountDictionary[devicePath]++;
                for (var i = 0; i < MaxCount; i++)
                {
                    logger.Error($"Trying to restart devices({devicePath}). Attempt #{i + 1} of {MaxCount}");
                    var hardwareData = DisableHardware.RestartDevices(devicePath);
                    if (hardwareData == DisableDeviceResult.Success)
                    {
                        lastResetDictionary[devicePath] = DateTime.MinValue;
                        break;
                    }
                }

                logger.Error($"TOTAL COUNT OF RESTARTS OF DEVICES({devicePath}) IS {resetCountDictionary[devicePath]}");
            }
            else
            {
                logger.Error($"Trying to restart devices({devicePath}). Time limit; Next disable/enable will be available after {(int)(MinutesLimit - (DateTime.Now - lastResetDictionary[devicePath]).TotalMinutes)} minutes");
            }
        }
    }
}
