/*
 * Computes and awaits a staggered wait for one module in a sync group. The wait is a per-setting
 * step multiplied by ModuleIndex. The step starts from a default (150, 450 or 900) and is capped
 * by a fraction of Timings divided by ModuleCount when both are positive. Disabled returns at once
 * without waiting.
 */
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace CyvaVan.Module.Dram.Sync
{
    public static class DramSyncDelayHelper
    {
        /// <summary>
        /// These are public and not readonly, so assigning them changes the default step for every
        /// later call.
        /// </summary>
        public static int GroupDelayShort = 150;
        public static int GroupDelayMedium = 450;
        public static int GroupDelayLong = 900;

        public static async Task Delay(DramSyncDelayParameters parameters)
        {
            if(parameters.Delay == DramLedSyncDelay.Disabled)
            {
                return;
            }

            // Index 0 waits zero. For example, Medium with Timings 4000, 4 modules and index 2
            // gives min(450, 4000/4/4 = 250) * 2 = 500 ms.
            await Task.Delay(GetTimingDependentDelay(parameters) * parameters.ModuleIndex);
        }

        private static int GetTimingDependentDelay(DramSyncDelayParameters parameters)
        {
            int delay = GetDefaultDelay(parameters.Delay);

            // Integer division truncates: Short with Timings 100 and 4 modules gives 100/4/8 = 3.
            if (parameters.Timings > 0 && parameters.ModuleCount > 0)
            {
                switch (parameters.Delay)
                {
                    case DramLedSyncDelay.Short:
                        delay = Math.Min(delay, parameters.Timings / parameters.ModuleCount / 8);
                        break;
                    case DramLedSyncDelay.Medium:
                        delay = Math.Min(delay, parameters.Timings / parameters.ModuleCount / 4);
                        break;
                    case DramLedSyncDelay.Long:
                        delay = Math.Min(delay, parameters.Timings / parameters.ModuleCount / 2);
                        break;
                }
            }
            return delay;
        }

        private static int GetDefaultDelay(DramLedSyncDelay delay)
        {
            switch(delay)
            {
                case DramLedSyncDelay.Short:
                    return GroupDelayShort;
                case DramLedSyncDelay.Medium:
                    return GroupDelayMedium;
                case DramLedSyncDelay.Long:
                    return GroupDelayLong;
                // Any other value falls back to the long step; Disabled never reaches here through
                // Delay.
                default:
                    return GroupDelayLong;
            }
        }
    }

    public class DramSyncDelayParameters
    {
        public DramLedSyncDelay Delay { get; set; }
        public int ModuleCount { get; set; }
        public int ModuleIndex { get; set; }
        public int Timings { get; set; }

        public DramSyncDelayParameters(DramLedSyncDelay delay, int moduleCount, int moduleIndex, int timings)
        {
            Delay = delay;
            ModuleCount = moduleCount;
            ModuleIndex = moduleIndex;
            Timings = timings;
        }
    }
}
