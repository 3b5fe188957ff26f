/*
 * A contract with two calls, each returning a list of DeviceInstance objects.
 */
using System.Collections.Generic;

namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public interface IDevicesEnumerator
    {
        List<DeviceInstance> GetDevices();

        List<DeviceInstance> EnumerateDevices();
    }
}
