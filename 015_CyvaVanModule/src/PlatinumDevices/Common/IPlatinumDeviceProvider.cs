using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Module.PlatinumDevices.Common
{
    internal interface IPlatinumDeviceProvider : IPlatinumDeviceProviderBase
    {
        /// <summary>
        /// Discovers devices, unlike GetDevices, which also returns cached ones.
        /// </summary>
        IEnumerable<IPlatinumDevice> EnumerateDevices();

        /// <summary>
        /// Returns all devices from cache or discovered already
        /// </summary>
        IEnumerable<IPlatinumDevice> GetDevices();

        /// <summary>
        /// Returns a PlatinumDevice by device serial, if any
        /// </summary>
        /// <param name="serial">Device serial</param>
        IPlatinumDevice GetDevice(string serial);
    }
}
