/*
 * Defines ACK status values: OK is zero, BUSY 128 and FAIL 255.
 */
namespace CyvaVan.Devices.Zalvivo.Core
{
    public enum ZalvivoACKStatus : int
    {
        OK = 0,
        BUSY = 128, // 0x00000080
        FAIL = 255, // 0x000000FF
    }
}
