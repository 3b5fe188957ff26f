/*
 * Public 12V output indexes: PCIE1 is set to 1, so ATX is 11 and STAT is 12.
 */
namespace CyvaVan.Devices.Zalvivo.Core
{
    public enum ZalvivoOutput12VIndex
    {
        PCIE1 = 1,
        PCIE2,
        PCIE3,
        PCIE4,
        PCIE5,
        PCIE6,
        PCIE7,
        PCIE8,
        PCIE9,
        PCIE10,
        ATX,
        STAT
    }
}
