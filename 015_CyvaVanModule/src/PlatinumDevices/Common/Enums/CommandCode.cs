/*
 * Byte codes for device commands: GetStatus is 0x00, setters run from 0x80 to 0x87 and getters
 * from 0xF8 to 0xFF. Each getter is its setter plus 0x78, for example SetLedMode 0x81 and
 * GetLedMode 0xF9.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Command definitions
    /// </summary>
    public enum CommandCode : byte
    {
        GetStatus   = 0x00,

        SetPumpFan  = 0x80,

        SetLedMode     = 0x81,
        SetLedIndex0   = 0x82,
        SetLedIndex1   = 0x83,
        SetLedPalette0 = 0x84,
        SetLedPalette1 = 0x85,
        SetLedPalette2 = 0x86,
        SetLedPalette3 = 0x87,

        GetPumpFan     = 0xF8,
        GetLedMode     = 0xF9,
        GetLedIndex0   = 0xFA,
        GetLedIndex1   = 0xFB,
        GetLedPalette0 = 0xFC,
        GetLedPalette1 = 0xFD,
        GetLedPalette2 = 0xFE,
        GetLedPalette3 = 0xFF
    }
}
