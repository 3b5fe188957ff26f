/*
 * Callbacks that devices and bootloaders receive, to drop a cache entry or to ignore a path with a
 * timeout.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
namespace CyvaVan.Module.ProDevices.Common
{
    internal interface IProDevicesProviderBase
    {
        void RemoveFromCache(string devicePath, DeviceInstance deviceInstance);
        void IgnoreWithTimeout(string devicePath);
    }
}
