/*
 * Capability contract: a CanSaveToDevice check beside the SaveSettingsToDevice call.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    public interface ISaveToDeviceSupported
    {
        bool CanSaveToDevice();
        void SaveSettingsToDevice();
    }
}
