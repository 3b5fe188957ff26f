/*
 * Wraps one HID device as a ProDevice whose data processor talks to it over HID. The constructor
 * builds the instance key from the Antigua definition and the serial, then the data factory from
 * that key, then calls ReadProtocol and looks up the model. GetDeviceData turns the device's state
 * into communication data: four identity values, then one LED strip entry per color container for
 * each strip index.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Antigua
{
    internal class AntiguaDevice : ProDevice, IAntiguaDevice
    {
        public AntiquaModel Model { get; private set; }

        internal AntiguaDevice(HidSharp.HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator) : base(provider, new AntiguaDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            // The key must exist before the next two lines, because both the factory and
            // ReadProtocol read it.
            this.LedInstanceKey = new DeviceInstance(AntiguaDeviceDefinition.DistinguishInfo, Serial);
            this.ledDataFactory = new DeviceCommunicationDataFactory(this.LedInstanceKey, CyvaVan.Common.Shared.DataSerialization.ProDevices.ProDevicePathTokenParser.Instance);
            this.ReadProtocol(this.LedInstanceKey.DeviceTypeInfo);
            this.Model = AntiquaModelHelper.GetModel();
        }

        /// <summary>
        /// Lazy iterator: nothing is built until the caller enumerates it, and groupsService is
        /// consulted per strip index at that time.
        /// </summary>
        protected override System.Collections.Generic.IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            yield return this.ledDataFactory.CreateData(this.FirmwareVersion, ProDeviceSensorType.FirmwareVersion);
            yield return this.ledDataFactory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
            // Protocol and Model are sent as single bytes, so their values must fit in 0 to 255.
            yield return this.ledDataFactory.CreateData((byte)this.protocol, ProDeviceSensorType.Protocol);
            yield return this.ledDataFactory.CreateData((byte)this.Model, ProDeviceSensorType.Model);

            // Covers every value of the strip index enum; each color is tagged with both its strip
            // index and its group index.
            foreach (var index in EnumsUtil.GetAllValuesEnum<ProDeviceLedStripIndexType>())
            {
                foreach (var c in GetColorContainerData(groupsService, index))
                {
                    yield return this.ledDataFactory.CreateData(c.RgbColor.ToByteArray(), ProDeviceSensorType.LedStrip, c.LedStripIndex, c.LedGroupIndex);
                }
            }
        }
    }
}
