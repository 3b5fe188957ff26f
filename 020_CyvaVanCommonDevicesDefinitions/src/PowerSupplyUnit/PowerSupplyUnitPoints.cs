/*
 * Shared bounds of 40 and 100. The percent limits and the chart limits are equal in value but kept
 * as separate constants.
 */
namespace CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit
{
    public static class PowerSupplyUnitPoints
    {
        public const int MinPercentValue = 40;
        public const int MaxPercentValue = 100;
 
        public const int MinChartValue = 40;
        public const int MaxChartValue = 100;
    }
}
