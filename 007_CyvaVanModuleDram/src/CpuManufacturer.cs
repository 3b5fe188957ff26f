/*
 * Lists CPU vendors as single-bit flags in the top byte of a 32-bit value, with zero for unknown.
 */
namespace CyvaVan.Module.Dram
{
    enum CpuManufacturer : uint
    {
        Unknown = 0,
        Intel = 0x01000000,
        AMD = 0x02000000,
        Cytrix = 0x04000000,
        VIA = 0x08000000,
        Transmeta = 0x10000000,
        DMP = 0x20000000,
    }
}
