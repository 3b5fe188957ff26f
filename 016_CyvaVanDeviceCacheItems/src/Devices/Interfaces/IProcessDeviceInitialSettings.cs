/*
 * Internal contract with one SetDeviceInitialSettings call.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    internal interface IProcessDeviceInitialSettings
    {
        void SetDeviceInitialSettings();
    }
}
