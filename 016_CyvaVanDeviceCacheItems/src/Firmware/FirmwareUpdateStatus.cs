/*
 * Firmware update outcome, serialized as "success" or "error"; Success is the default value, 0.
 */
namespace CyvaVan.DeviceCache.Items.Firmware
{
    using System.Runtime.Serialization;

    public enum FirmwareUpdateStatus
    {
        [EnumMember(Value = "success")]
        Success,
        [EnumMember(Value = "error")]
        Error
    }
}
