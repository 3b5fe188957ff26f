/*
 * Fake cooler component that creates fake device instances on demand and lets a sensor visitor
 * read each one. Each added device takes the next distinguish info from one of two fixed sequences
 * and a serial from a counter that both kinds share. It is then wrapped in an
 * AsetekCoolerDeviceMock and kept in a list. Accept walks that list, while the control, reset and
 * arrival methods do nothing.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Module.AsetekCooler.Mocks
{
    public class AsetekCoolerComponentMock : IAsetekCoolerComponent
    {
        /// <summary>
        /// Shared by both device kinds, so serials keep counting across them: adding one v1 device
        /// and then one v2 device gives FakeAsetek0 and FakeAsetekV21.
        /// </summary>
        private int serialId;

        private List<AsetekCoolerDeviceMock> devices = new List<AsetekCoolerDeviceMock>();
        /// <summary>
        /// Created once per mock, so each added device takes the next info in sequence; the first
        /// three calls get 0c02, 0c03 and 0c07.
        /// </summary>
        private IEnumerator<DeviceDistinguishInfo> deviceInfo = EnumerateDeviceInfos().GetEnumerator();
        private IEnumerator<DeviceDistinguishInfo> deviceInfo_v2 = EnumerateDeviceInfos_v2().GetEnumerator();
        private IGroupsService groupsService;

        public void AddFakeDevices(int count)
        {
            // ToArray forces the lazy Select to run, calling AddFakeDevice count times; a count of
            // 0 adds nothing, and a negative count makes Enumerable.Repeat throw
            // ArgumentOutOfRangeException.
            Enumerable.Repeat(0, count).Select(x => AddFakeDevice()).ToArray();
        }

        public void AddFakeDevices_v2(int count)
        {
            // Resolves to the parameterless overload of the same name, so each element adds one v2
            // device.
            Enumerable.Repeat(0, count).Select(x => AddFakeDevices_v2()).ToArray();
        }

        public DeviceInstance AddFakeDevice()
        {
            deviceInfo.MoveNext();

            var serialNumber = "FakeAsetek" + getNextId();
            var instance = new DeviceInstance(deviceInfo.Current, serialNumber);
            devices.Add(new AsetekCoolerDeviceMock(instance));
            
            return instance;
        }

        public DeviceInstance AddFakeDevices_v2()
        {
            deviceInfo_v2.MoveNext();

            var serialNumber = "FakeAsetekV2" + getNextId();
            var instance = new DeviceInstance(deviceInfo_v2.Current, serialNumber);
            devices.Add(new AsetekCoolerDeviceMock(instance));

            return instance;
        }

        public Task Accept(ISensorVisitor visitor)
        {
            // Visits devices in the order they were added, and each one reports its own sensors to
            // the same visitor.
            foreach (var aDevice in devices)
            {
                aDevice.Accept(visitor);
            }

            return CompletedTask.Empty;
        }

        public void Reset()
        {
            return;
        }

        private static IEnumerable<DeviceDistinguishInfo> EnumerateDeviceInfos()
        {
            yield return new DeviceDistinguishInfo("0c02", "1b1c");
            yield return new DeviceDistinguishInfo("0c03", "1b1c");
            yield return new DeviceDistinguishInfo("0c07", "1b1c");
        }


        private static IEnumerable<DeviceDistinguishInfo> EnumerateDeviceInfos_v2()
        {
            yield return new DeviceDistinguishInfo("0c08", "1b1c");
            yield return new DeviceDistinguishInfo("0c09", "1b1c");
            yield return new DeviceDistinguishInfo("0c0a", "1b1c");
        }

        private int getNextId()
        {
            // Post-increment returns the value before advancing, so the first id is 0.
            return serialId++;
        }

        public Task ProcessControlData(DeviceCommunicationData data)
        {
            return CompletedTask.Empty;
        }

        public Task SetAllFans100Percents()
        {
            return CompletedTask.Empty;
        }

        public Task SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            return CompletedTask.Empty;
        }

        public void RegisterGroups(IGroupsService groups)
        {
            groupsService = groups;
        }

        public Task OnDeviceArrival()
        {
            return CompletedTask.Empty;
        }
    }
}
