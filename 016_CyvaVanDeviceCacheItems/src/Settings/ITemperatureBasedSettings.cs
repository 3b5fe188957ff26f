/*
 * Settings that can depend on an external temperature sensor, with a check and a byte form built
 * from the parent device.
 */
namespace CyvaVan.DeviceCache.Items.Settings
{
    using CyvaVan.DeviceCache.Items.Devices;

    public interface ITemperatureBasedSettings
    {
        bool HasExternalTemperatureSensor();

        byte[] GetExternalTemperatureBytes(BaseDevice parentDevice);
    }
}
