/*
 * Byte-backed fan indexes: Fan1 is 0, Fan2 is 1, Fan3 is 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public enum AsetekCoolerProFanNumber : byte
    {
        Fan1,
        Fan2,
        Fan3
    }
}
