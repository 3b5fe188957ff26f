/*
 * Provider contract that lists devices of one type and, separately, bootloaders as raw HID devices
 * rather than TBootloader instances.
 */
using HidSharp;
using System.Collections.Generic;

namespace CyvaVan.Module.ProDevices.Common
{
    internal interface IProDevicesProvider<TDevice, TBootloader> : IProDevicesProviderBase
        where TDevice : IProDevice
        where TBootloader : IProBootloader
    {
        IEnumerable<TDevice> EnumerateDevices();
        IEnumerable<HidDevice> EnumerateBootloaders();
    }
}
