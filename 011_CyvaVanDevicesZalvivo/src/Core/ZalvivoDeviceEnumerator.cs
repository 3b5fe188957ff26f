/*
 * Builds a cached list of attached power supplies by scanning SiUSBXp devices by index and keeping
 * those whose product and vendor ids the Flextronics definition accepts. EnumerateDevices replaces
 * the whole list, and both methods hand out copies made under a lock.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using SIUSBXpWrapper;

namespace CyvaVan.Devices.Zalvivo.Core
{
    /// <summary>
    /// Lists the power supplies among the SiUSBXp devices by their dongle or Barrett ids. The list
    /// is refreshed only by EnumerateDevices; GetDevices returns the last one.
    /// </summary>
    public class ZalvivoDeviceEnumerator : IDevicesEnumerator
    {
        private readonly object sync = new object();

        private List<DeviceInstance> devices = new List<DeviceInstance>();

        public List<DeviceInstance> GetDevices()
        {
            lock (sync)
            {
                // A copy is returned so callers can't change the shared list or see it swapped
                // mid-use.
                return devices.ToList();
            }
        }

        public List<DeviceInstance> EnumerateDevices()
        {
            var found = new List<DeviceInstance>();
            int count = LowLevelDeviceCommandHandler.GetDevicesCount();
            // The same index i picks the ids and the serial number, so they describe one device; a
            // count of zero leaves an empty list.
            for (int i = 0; i < count; i++)
            {
                var info = new DeviceDistinguishInfo(LowLevelDeviceCommandHandler.GetDevicePID(i), LowLevelDeviceCommandHandler.GetDeviceVID(i));
                if (FlextronicsDeviceDefinition.IsFlextronicsDevice(info))
                {
                    found.Add(new DeviceInstance(info, USBCommandHandler.SI_GetDeviceSerialNumber((uint)i)));
                }
            }

            // The USB scan runs outside the lock, so only the swap itself blocks GetDevices.
            lock (sync)
            {
                devices = found;
                return devices.ToList();
            }
        }
    }
}
