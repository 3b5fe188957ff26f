/*
 * Limits and preset fan curves for pro fan devices: temperature 20 to 100, RPM 0 to 4000 and
 * percent 0 to 100, with the chart range tied to the RPM range.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public static class ProFanDeviceCoolerPoints
    {
        public const int MinTemperatureValue = 20;
        public const int MaxTemperatureValue = 100;

        public const int MinRpmValue = 0;
        public const int MidRpmValue = 300;
        public const int MaxRpmValue = 4000;

        public const int MinPercentValue = 0;
        public const int MidPercentValue = 10;
        public const int MaxPercentValue = 100;

        public const int MinChartValue = MinRpmValue;
        public const int MaxChartValue = MaxRpmValue;
        /// <summary>
        /// Each preset pairs six points, 20 to 70 in steps of 10, with rising speeds; Quiet tops
        /// out at 1500, Balanced at 2000 and Performance at 2500.
        /// </summary>
        public static readonly CoolerFanProfile.SetPoints Quiet = new CoolerFanProfile.SetPoints(new byte[] { 20, 30, 40, 50, 60, 70 }, new[] { 600, 600, 750, 1000, 1250, 1500 });
        public static readonly CoolerFanProfile.SetPoints Balanced = new CoolerFanProfile.SetPoints(new byte[] { 20, 30, 40, 50, 60, 70 }, new[] { 750, 1000, 1250, 1500, 1750, 2000 });
        public static readonly CoolerFanProfile.SetPoints Performance = new CoolerFanProfile.SetPoints(new byte[] { 20, 30, 40, 50, 60, 70 }, new[] { 1000, 1250, 1500, 1750, 2000, 2500 });
        /// <summary>
        /// Custom starts with the same values as Quiet, and Default below is taken from Quiet.
        /// </summary>
        public static readonly CoolerFanProfile.SetPoints Custom = new CoolerFanProfile.SetPoints(new byte[] { 20, 30, 40, 50, 60, 70 }, new[] { 600, 600, 750, 1000, 1250, 1500 });
        public static readonly CoolerFanProfile.SetPoints Default = Quiet;
    }
}
