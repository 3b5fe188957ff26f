/*
 * Two fan modes, with Normal at zero and Manual at one.
 */
namespace CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit
{
    public enum PowerSupplyUnitNativeFanModeType
    {
        Normal,
        Manual
    }
}
