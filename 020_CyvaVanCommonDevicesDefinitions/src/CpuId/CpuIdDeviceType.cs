/*
 * Each kind except Unsupported is a distinct power of two, and Unsupported is zero.
 */
namespace CyvaVan.Common.DevicesDefinitions.CpuId
{
    public enum CpuIdDeviceType
    {
        Unsupported = 0x00000000,
        Processor = 0x00000004,
        Drive = 0x00000010,
        DisplayAdapter = 0x00000020,
        MainBoard = 0x00000400,
        MemoryModule = 0x00000800,
    }
}
