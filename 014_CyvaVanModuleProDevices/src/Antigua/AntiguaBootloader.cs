/*
 * Represents an Antigua device in bootloader mode and runs firmware updates on it. The instance
 * key is built once from the bootloader distinguish info and the serial that the base class reads
 * from the HID device. RunFirmwareUpdate drives an AntiguaFirmwareUpdateProcess over the shared
 * HID channel. It forwards each progress value to the caller and to the base class, which drops
 * the device from the provider's cache at 100. The device reports its bootloader version as its
 * only data item.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.ProDevices.Common;

using FirmwareUpdateLib.Antigua;

using HidSharp;

namespace CyvaVan.Module.ProDevices.Antigua
{
    internal class AntiguaBootloader : ProDeviceBootloader, IAntiguaBootloader
    {
        private readonly DeviceInstance instanceKey;

        internal AntiguaBootloader(HidDevice device, IProDevicesProviderBase provider)
            : base (device, provider)
        {
            // Serial is already set here because the base constructor runs before this body.
            instanceKey = new DeviceInstance(AntiguaDeviceDefinition.BootloaderDistinguishInfo, Serial);
        }

        public override DeviceInstance InstanceKey
        {
            get { return instanceKey; }
        }

        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
        {
            var process = new AntiguaFirmwareUpdateProcess(hidCommunication, fileName);

            // The caller's callback runs before OnPercentsChanged, so the caller sees 100 before
            // the device is ignored and removed from the cache.
            process.ProgressChanged += (o, e) =>
            {
                onProgressChanged.Invoke(e.Percents);
                OnPercentsChanged(e.Percents);
            };

            try
            {
                // Exceptions of the two caught library types become an onError string instead of
                // propagating. Any other exception escapes to the caller.
                process.UpdateFirmware();
            }
            catch (FirmwareUpdateLib.Barbuda.FirmwareUpdateException ex)
            {
                onError.Invoke(ex.Error.ToString());
            }
            catch (FirmwareUpdateLib.Antigua.AntiguaUpdateException ex)
            {
                onError.Invoke(ex.ExceptionType.ToString());
            }
        }

        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var df = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);

            // BootloaderVersion is the "major.minor" string derived from the HID product version
            // in the base constructor.
            yield return df.CreateData(BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }
    }
}
