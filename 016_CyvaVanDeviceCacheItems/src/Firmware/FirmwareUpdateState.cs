/*
 * Firmware update progress, serialized as "running" or "done".
 */
namespace CyvaVan.DeviceCache.Items.Firmware
{
    using System.Runtime.Serialization;

    public enum FirmwareUpdateState
    {
        [EnumMember(Value = "running")]
        Running,
        [EnumMember(Value = "done")]
        Done
    }
}
