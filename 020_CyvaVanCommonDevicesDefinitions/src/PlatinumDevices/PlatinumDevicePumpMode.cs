/*
 * Byte pump modes: Quiet is 0, Balanced 1, Performance 2 and VariableSpeed 3.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public enum PlatinumDevicePumpMode : byte
    {
        Quiet,
        Balanced,
        Performance,
        VariableSpeed
    }
}
