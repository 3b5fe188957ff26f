/*
 * Twelve outputs: PCIE1 is 0 up to PCIE10 at 9, then ATX is 10 and SATA is 11.
 */
namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public enum FlextronicsOutput12VIndexType
    {
        PCIE1,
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
        SATA,
    }
}
