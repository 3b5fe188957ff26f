/*
 * Capability contract for firmware updates; the update id argument defaults to null.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    public interface IFirmwareUpdateSupported
    {
        string Id { get; }
        string FirmwareUpdateId { get; }

        void FirmwareUpdate(string path, string firmwareUpdateId = null);
    }
}
