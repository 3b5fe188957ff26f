/*
 * Byte index for up to three fans: Index0 to Index2 equal 0 to 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public enum PlatinumDeviceFanIndexType : byte 
    {
        Index0,
        Index1,
        Index2
    }
}
