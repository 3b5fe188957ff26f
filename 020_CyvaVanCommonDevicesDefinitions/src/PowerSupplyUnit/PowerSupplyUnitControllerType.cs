/*
 * Three controllable settings: OCPMode is 0, FanMode 1 and FanPower 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit
{
    public enum PowerSupplyUnitControllerType
    {
        OCPMode,
        FanMode,
        FanPower
    }
}
