/*
 * Byte result codes from a firmware update. The two success codes sit below 0x80, and the error
 * codes fill the top of the byte range, 0xF8 to 0xFF.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Code definitions
    /// </summary>
    public enum FirmwareUpdateCodes : byte
    {
        Success           = 0x50, // 'P'
        ErasingSuccess    = 0x55, // 'U'
        ProtectionError   = 0xF8,
        VerificationError = 0xF9,
        ProgrammingError  = 0xFA,
        ErasingError      = 0xFB,
        InvalidAddress    = 0xFC,
        ChecksumError     = 0xFD,
        InvalidMode       = 0xFE,
        InvalidBlockType  = 0xFF
    }
}
