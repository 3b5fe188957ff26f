/*
 * Models one Borealis device on top of the shared ProDevice base. It turns the HID handle into a
 * data processor and keys all reported data by a device instance built from the Borealis type info
 * and the serial. The constructor builds that key and its data factory, then reads the protocol.
 * GetDeviceData streams the firmware, bootloader and protocol readings, followed by LED color
 * entries for every LED strip index.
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
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Borealis
{
    internal class BorealisDevice : ProDevice, IBorealisDevice
    {
        #region Constructors

        internal BorealisDevice(HidSharp.HidDevice hidDevice,
            IProDevicesProviderBase provider,
            IProDeviceCommunicationProvider communicator)
            : base(provider, new BorealisDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
        {
            // Serial comes from the base class, whose constructor has already run by this point,
            // so the key carries the real serial.
            LedInstanceKey = new DeviceInstance(BorealisDeviceDefinition.DistinguishInfo, Serial);
            ledDataFactory = new DeviceCommunicationDataFactory(LedInstanceKey, ProDevicePathTokenParser.Instance);
            ReadProtocol(LedInstanceKey.DeviceTypeInfo);
        }

        #endregion Constructors

        #region ProDevice overrides

        /// <summary>
        /// This is a lazy iterator, so nothing is built until the caller enumerates it, and values
        /// such as FirmwareVersion are read at that moment.
        /// </summary>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
        {
            yield return ledDataFactory.CreateData(FirmwareVersion, ProDeviceSensorType.FirmwareVersion);
            yield return ledDataFactory.CreateData(BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
            // The protocol is reported as a single byte.
            yield return ledDataFactory.CreateData((byte)protocol, ProDeviceSensorType.Protocol);

            // Each strip index in the enum is visited, and each of its color containers becomes a
            // separate LedColor entry tagged with its strip and group index.
            foreach (var ledDesc in EnumsUtil.GetAllValuesEnum<ProDeviceLedStripIndexType>())
            {
                foreach (var data in GetColorContainerData(groupsService, ledDesc))
                {
                    yield return ledDataFactory.CreateData(data.RgbColor.ToByteArray(),
                                 ProDeviceSensorType.LedColor,
                                 data.LedStripIndex,
                                 data.LedGroupIndex);
                }
            }
        }

        #endregion ProDevice overrides
    }
}
