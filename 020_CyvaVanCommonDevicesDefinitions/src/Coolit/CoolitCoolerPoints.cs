/*
 * Fixed limits for Coolit coolers; unlike FanCoolerPoints, the chart range here follows RPM (500
 * to 4000) rather than percent.
 */
namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    public static class CoolitCoolerPoints
    {
        public const int MinRpmValue = 500;
        public const int MaxRpmValue = 4000;

        public const int MinPercentValue = 40;
        public const int MaxPercentValue = 100;

        public const int MinChartValue = 500;
        public const int MaxChartValue = 4000;
        /// <summary>
        /// Five points, 20 to 60, paired with speeds 500 to 1800.
        /// </summary>
        public static readonly CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile.SetPoints Custom = new AsetekCooler.CoolerFanProfile.SetPoints(new byte[] { 20, 30, 40, 50, 60 }, new[] { 500, 700, 1200, 1500, 1800 });
    }
}
