/*
 * Names three LED addressing kinds, numbered from zero in declaration order.
 */
namespace CyvaVan.Module.Dram
{
    enum DramAddressLedType
    {
        RgbPro = 0,
        RgbOrSingle,
        None
    }
}
