/*
 * Byte index for two pumps: Index0 and Index1 equal 0 and 1.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public enum PlatinumDevicePumpIndexType : byte 
    {
        Index0,
        Index1
    }
}
