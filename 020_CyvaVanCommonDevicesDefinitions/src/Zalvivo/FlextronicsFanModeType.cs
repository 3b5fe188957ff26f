/*
 * Flextronics fan modes: Default 0, Fixed 1, Custom 2, Max 3.
 */
namespace CyvaVan.Common.DevicesDefinitions.Zalvivo
{
    public enum FlextronicsFanModeType
    {
        Default,
        Fixed,
        Custom,
        Max
    }
}
