/*
 * Explicit page numbers 0 to 2 for the 12V, 5V and 3V outputs, in the same order as
 * ProDeviceVoltageIndexType.
 */
namespace CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit
{
    public enum PowerSupplyUnitPageAddress
    {
        Output12V = 0x00,
        Output5V = 0x01,
        Output3V = 0x02,
    }
}
