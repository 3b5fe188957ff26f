/*
 * Internal contract with one InitDefaultSensors call.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    internal interface IProcessDefaultSensors
    {
        void InitDefaultSensors();
    }
}
