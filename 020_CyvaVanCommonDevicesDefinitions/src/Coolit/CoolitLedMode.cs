/*
 * Byte-backed LED modes with explicit values; Static is 0, so it is the default value.
 */
namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    public enum CoolitLedMode : byte
    {
        Static = 0x00,
        TwoColor = 0x4B,
        FourColor = 0x8B,
        TemperatureBased = 0xC0,
    }
}
