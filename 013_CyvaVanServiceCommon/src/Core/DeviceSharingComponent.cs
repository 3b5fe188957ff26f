/*
 * Reports the devices currently registered with the shared devices service to the visitor as alive
 * devices. It then drops initial settings for those serial numbers and clears the service. All of
 * this runs synchronously and returns an already completed task.
 */
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.DevicesSharing;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Service.Common.Core
{
    public class DeviceSharingComponent : IDeviceComponent
    {
        private readonly BaseDevicePathTokenParser parser = BaseDevicePathTokenParser.GetBaseInstance();
        private readonly IInitialDevicesSettingsMonitor initialMonitor;

        public DeviceSharingComponent(IInitialDevicesSettingsMonitor initialMonitor)
        {
            this.initialMonitor = initialMonitor;
        }

        public Task Accept(ISensorVisitor visitor)
        {
            var sharedId = DevicesSharingService.Instance.GetPresentIds();
            // Each entry becomes one device record: the key is the id and the value is serialized
            // as the payload, with an empty byte array when the value is null.
            var data = sharedId.Select(id =>
                new DeviceCommunicationData(
                    new DeviceInstance("cue-device", "1b1c", id.Key),
                    parser.CreateToken(DeviceAliveStatus.Alive),
                    id.Value != null ? ByteDataSerializer.ConvertToBytes(id.Value) : new byte[0])).ToArray();

            visitor.Visit(data);

            initialMonitor.RemoveInitialSettings(data.Select(d => d.DeviceInfo.SerialNumber).ToList());

            // Clearing happens only after both the visitor and the monitor have used the data
            // built from the service.
            DevicesSharingService.Instance.Clear();

            return CompletedTask.Empty;
        }
    }
}
