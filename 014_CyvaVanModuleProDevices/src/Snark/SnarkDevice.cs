/*
 * Represents a connected Snark running firmware. The constructor wires a Snark data processor over
 * the HID device, keys the unit by its device type info and serial, and reads its protocol. Its
 * data stream reports the firmware version, bootloader version and protocol, then one colour entry
 * for each LED group of every strip type.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Snark
{
    /// <inheritdoc cref="ISnarkDevice" />
    internal class SnarkDevice : ProDevice, ISnarkDevice
    {
        internal SnarkDevice(HidDevice hidDevice, IProDevicesProviderBase provider,
            IProDeviceCommunicationProvider communicator) : base(provider,
            new SnarkDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            // The key must be set before ReadProtocol and before any enumeration, because
            // ReadProtocol reads its type info and the data factory is built from it.
            LedInstanceKey = new DeviceInstance(SnarkDeviceDefinition.DistinguishInfo, Serial);
            ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);

            ReadProtocol(LedInstanceKey.DeviceTypeInfo);
        }

        /// <inheritdoc />
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            yield return ledDataFactory.CreateData(FirmwareVersion,
                ProDeviceSensorType.FirmwareVersion);

            yield return ledDataFactory.CreateData(BootloaderVersion,
                ProDeviceSensorType.BootloaderVersion);

            // The protocol is sent as a single byte value.
            yield return ledDataFactory.CreateData((byte) protocol, ProDeviceSensorType.Protocol);

            // These are nested loops over every value of the strip index enum. Each group returned
            // for a strip becomes one colour item that carries both the strip index and the group
            // index.
            foreach (var stripType in EnumsUtil.GetAllValuesEnum<ProDeviceLedStripIndexType>())
            foreach (var ledGroup in GetColorContainerData(groupsService, stripType))
            {
                yield return ledDataFactory.CreateData(ledGroup.RgbColor.ToByteArray(),
                    ProDeviceSensorType.LedColor, ledGroup.LedStripIndex, ledGroup.LedGroupIndex);
            }
        }
    }
}
