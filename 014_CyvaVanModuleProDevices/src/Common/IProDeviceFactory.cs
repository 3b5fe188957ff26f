/*
 * Builds the device and bootloader objects for one family, receiving the provider so each created
 * object can be handed a reference back to it.
 */
using HidSharp;

namespace CyvaVan.Module.ProDevices.Common
{
    internal interface IProDeviceFactory<TDevice, TBootloader>
    where TDevice : IProDevice
    where TBootloader : IProBootloader
    {
        TDevice CreateDevice(ProDevicesProvider<TDevice, TBootloader> provider,
        HidDevice device);

        TBootloader CreateBootloader(ProDevicesProvider<TDevice, TBootloader> provider,
        HidDevice device);
    }
}
