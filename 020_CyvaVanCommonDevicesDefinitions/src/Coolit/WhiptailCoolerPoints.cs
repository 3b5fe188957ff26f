/*
 * Same RPM limits as the other cooler tables, but the percent floor is 15 rather than 40.
 */
namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    public class WhiptailCoolerPoints
    {
        public const int MinRpmValue = 500;
        public const int MaxRpmValue = 4000;

        public const int MinPercentValue = 15;
        public const int MaxPercentValue = 100;
    }
}
