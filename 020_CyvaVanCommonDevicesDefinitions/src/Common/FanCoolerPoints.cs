/*
 * Fixed fan limits: 500 to 4000 RPM and 40 to 100 percent, with the chart range matching the
 * percent range.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public class FanCoolerPoints
    {
        public const int MinRpmValue = 500;
        public const int MaxRpmValue = 4000;

        public const int MinPercentValue = 40;
        public const int MaxPercentValue = 100;

        public const int MinChartValue = 40;
        public const int MaxChartValue = 100;
    }
}
