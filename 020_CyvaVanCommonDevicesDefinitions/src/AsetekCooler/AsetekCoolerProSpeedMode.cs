/*
 * Byte-backed speed modes: Slow is 0, Medium 1, Fast 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public enum AsetekCoolerProSpeedMode : byte
    {
        Slow,
        Medium,
        Fast
    }
}
