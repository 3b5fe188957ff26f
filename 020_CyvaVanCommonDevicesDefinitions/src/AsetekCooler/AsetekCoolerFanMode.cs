/*
 * Asetek fan modes with implicit values from Default 0 to Max 6.
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public enum AsetekCoolerFanMode
    {
        Default,
        Quiet,
        Balanced,
        Performance,
        Custom,
        Fixed,
        Max
    }
}
