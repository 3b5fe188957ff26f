/*
 * Removes a device instance from the provider cache by path, or ignores a device path for a
 * timeout.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal interface IPlatinumDeviceProviderBase
    {
        void RemoveFromCache(string devicePath, DeviceInstance deviceInstance);

        void IgnoreWithTimeout(string devicePath);
    }
}
