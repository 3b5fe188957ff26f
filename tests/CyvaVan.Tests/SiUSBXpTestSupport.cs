using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Module.AsetekCooler.AsetekPro;
using Xunit;

namespace CyvaVan.Tests
{
    /// <summary>
    /// The Asetek and Zalvivo tests share the SiUSBXp stand-in and the modules' static device caches,
    /// so they run one after another.
    /// </summary>
    [CollectionDefinition("SiUSBXp")]
    public class SiUSBXpCollection : ICollectionFixture<SharedDevices>
    {
    }

    /// <summary>
    /// The test host stands where the link service runs, which uses every device the link does not
    /// leave to another program (none here).
    /// </summary>
    public class SharedDevices
    {
        public SharedDevices()
        {
            typeof(DevicesSharingService).GetField("isLink", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(DevicesSharingService.Instance, true);
        }
    }

    /// <summary>
    /// Collects what the modules report, as the service's visitor and Pro communicator do.
    /// </summary>
    public class RecordingVisitor : ISensorVisitor, IAsetekCoolerProCommunicationProvider
    {
        public readonly List<DeviceCommunicationData> Data = new List<DeviceCommunicationData>();

        public IReadableSettings Settings => null;

        public void Visit(params DeviceCommunicationData[] data)
        {
            lock (Data)
            {
                Data.AddRange(data);
            }
        }

        public void SendVisitData(DeviceCommunicationData[] data)
        {
            Visit(data);
        }

        public DeviceInstance Device(string pid)
        {
            return Data.First(d => d.DeviceInfo.DeviceTypeInfo.Pid == pid).DeviceInfo;
        }

        public byte[] Value<T>(BaseDevicePathTokenParser parser, DeviceInstance device, T type, params System.Enum[] more) where T : struct, System.IConvertible
        {
            lock (Data)
            {
                return Data.Last(d => d.DeviceInfo.Equals(device) && parser.GetEnumValue<T>(d.DevicePathToken).Equals(type)
                    && more.All(m => parser.GetEnumValue(d.DevicePathToken, m.GetType()).Equals(m))).Data;
            }
        }
    }

    /// <summary>
    /// Groups with no members, as the service has before the user makes any.
    /// </summary>
    public class NoGroups : IGroupsService
    {
        public IReadableSettings Settings => null;

        public GroupSetting GetGroupSetting(SensorInstance sensor) => null;

        public double GetGroupTemperature(SensorInstance tempSource) => 0;

        public IEnumerable<SensorInstance> GetTempSensorsForParent(DeviceInstance device) => Enumerable.Empty<SensorInstance>();

        public void SetOrUpdateGroupTemperature(SensorInstance tempSource, double tempValue)
        {
        }
    }
}
