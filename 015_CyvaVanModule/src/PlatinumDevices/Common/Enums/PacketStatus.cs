/*
 * Byte status reported for a packet, where zero means Success. CipherError's 48 equals the
 * SequenceError and CRCError values added together.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Device status definitions
    /// </summary>
    public enum PacketStatus : byte
    {
        Success = 0,
        TempFail = 1,
        PumpFail = 2,
        SavingSettings = 8,
        SequenceError = 16,
        CRCError = 32,
        CipherError = 48
    }
}
