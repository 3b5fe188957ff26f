/*
 * Counts how many communication data entries each device contributes across Visit calls and
 * reports the number of devices and the total entries as one line, until Reset clears the tally.
 */
namespace CyvaVan.Service.Common.Services
{
    using System.Collections.Concurrent;
    using System.Linq;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings.CachedSettings;

    public class MonitoringStatistics : ISensorVisitor
    {
        private readonly ConcurrentDictionary<DeviceInstance, int> sensorsPerDevice = new ConcurrentDictionary<DeviceInstance, int>();

        public MonitoringStatistics(IReadableSettings settings)
        {
            this.Settings = settings;
        }

        public IReadableSettings Settings
        {
            get;
            private set;
        }

        public void Visit(DeviceCommunicationData[] data)
        {
            foreach (DeviceCommunicationData d in data)
            {
                DeviceInstance deviceInfo = d.DeviceInfo;
                
                int count = 0;
                // A device not seen before leaves count at 0, so its first entry stores 1; for
                // example, two entries for device A and one for B give A=2 and B=1.
                sensorsPerDevice.TryGetValue(deviceInfo, out count);
                count++;
                sensorsPerDevice[deviceInfo] = count;
            }
        }

        public string GetStats()
        {
            // With the A=2, B=1 tally this returns "Devices: 2(3 sens.) " followed by a newline.
            return string.Format("Devices: {0}({1} sens.) {2}", 
                sensorsPerDevice.Keys.Count, 
                sensorsPerDevice.Values.Sum(),
                System.Environment.NewLine);
        }

        public void Reset()
        {
            sensorsPerDevice.Clear();
        }
    }
}
