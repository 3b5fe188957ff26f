/*
 * Keeps a growing list of fake power-supply instances and hands out copies of it; both enumeration
 * calls return the same contents.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;

namespace CyvaVan.Devices.Zalvivo.Mocks
{
    /// <summary>
    /// Lists fake power supplies behind the default dongle id, with serials "FakeZalvivo0",
    /// "FakeZalvivo1", ...; enumerating changes nothing.
    /// </summary>
    public class ZalvivoEnumeratorMock : IDevicesEnumerator
    {
        private readonly List<DeviceInstance> devices = new List<DeviceInstance>();

        public void AddFlextronicsDevices(int count)
        {
            for (int i = 0; i < count; i++)
            {
                // Serials count from the current list size, so calls with 2 and then 1 give
                // FakeZalvivo0, FakeZalvivo1 and FakeZalvivo2, with no repeats.
                devices.Add(new DeviceInstance(FlextronicsDeviceDefinition.DefaultDistinguishInfo, "FakeZalvivo" + devices.Count));
            }
        }

        public List<DeviceInstance> GetDevices()
        {
            // A copy, so callers cannot change the stored list.
            return devices.ToList();
        }

        public List<DeviceInstance> EnumerateDevices()
        {
            return GetDevices();
        }
    }
}
