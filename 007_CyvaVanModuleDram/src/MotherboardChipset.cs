/*
 * Names motherboard chipset kinds as sequential integers starting at zero, which is Unknown.
 */
namespace CyvaVan.Module.Dram
{
    enum MotherboardChipset
    {
        Unknown = 0,
        Z170,
        Z270,
        Z370,
        X99Full,
        X99Mini,
        B350,
        X370,
        X470,
        X299Skylake,
        X299Kabylake,
        X399,
        X570,
    }
}
