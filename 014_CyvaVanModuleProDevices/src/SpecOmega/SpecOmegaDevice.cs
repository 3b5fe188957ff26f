/*
 * Models a SpecOmega device in normal (non-bootloader) mode on top of the shared ProDevice base,
 * with a data processor bound to its HID device. The constructor fixes one instance key and data
 * factory. These tag every item the device reports: firmware, bootloader and protocol values, then
 * the colour of each LED group on each strip type.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.SpecOmega
{
    internal class SpecOmegaDevice : ProDevice, ISpecOmegaDevice
    {
        internal SpecOmegaDevice(HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
            : base(provider, new SpecOmegaDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            // Set after the base constructor has run, and before ReadProtocol, which is given this
            // key's type info.
            this.LedInstanceKey = new DeviceInstance(SpecOmegaDeviceDefinition.DistinguishInfo, this.Serial);
            this.ledDataFactory = new DeviceCommunicationDataFactory(this.LedInstanceKey, ProDevicePathTokenParser.Instance);
            this.ReadProtocol(this.LedInstanceKey.DeviceTypeInfo);
        }
       
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            yield return this.ledDataFactory.CreateData(this.FirmwareVersion, ProDeviceSensorType.FirmwareVersion);
            yield return this.ledDataFactory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
            // The protocol value is sent as a single byte.
            yield return this.ledDataFactory.CreateData((byte)this.protocol, ProDeviceSensorType.Protocol);
         
            // Iterated lazily, so colours are read only as the caller enumerates, once per value
            // of the strip index enum; each is yielded as RGB bytes with its strip and group
            // index.
            foreach (var ledType in EnumsUtil.GetAllValuesEnum<ProDeviceLedStripIndexType>())
            {
                foreach (var colorContainer in this.GetColorContainerData(groupsService, ledType))
                {
                    yield return
                        this.ledDataFactory.CreateData(
                            colorContainer.RgbColor.ToByteArray(),
                            ProDeviceSensorType.LedColor,
                            colorContainer.LedStripIndex,
                            colorContainer.LedGroupIndex);
                }
            }
        }
       
    }
}
