/*
 * Wraps a lightsaber in bootloader mode, keyed by the bootloader distinguish info and its serial,
 * so it can run a firmware update and report its bootloader version. RunFirmwareUpdate builds an
 * Antigua update process over the base class's HID communication and sends each progress
 * percentage both to the caller and to OnPercentsChanged. It turns the two update exception kinds
 * into error strings for onError.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FirmwareUpdateLib.Antigua;
using FirmwareUpdateLib.Barbuda;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Lightsabers
{
    internal class LightsabersBootloader : ProDeviceBootloader, ILightsabersBootloader
    {
        private readonly DeviceInstance instanceKey;

        internal LightsabersBootloader(HidDevice device, IProDevicesProviderBase provider) : base(device, provider)
        {
            instanceKey = new DeviceInstance(LightsabersDeviceDefinition.BootloaderDistinguishInfo, Serial);
        }

        public override DeviceInstance InstanceKey => instanceKey;

        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
        {
	        var fwUpdateProcess = new AntiguaFirmwareUpdateProcess((IHidCommunication)hidCommunication, fileName);

            // The handler is attached before UpdateFirmware starts, so the first progress event is
            // not missed.
            fwUpdateProcess.ProgressChanged += (o, e) =>
            {
                onProgressChanged(e.Percents);
                this.OnPercentsChanged(e.Percents);
            };

            try
            {
                // UpdateFirmware runs synchronously inside this async method, so the returned task
                // completes only after the update ends.
                fwUpdateProcess.UpdateFirmware();
            }
            catch (FirmwareUpdateException firmwareUpdateEx)
            {
                onError(firmwareUpdateEx.Error.ToString());
            }
            catch (AntiguaUpdateException antiguaEx)
            {
                onError(antiguaEx.ExceptionType.ToString());
            }
        }

        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var dataFactory = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);
            // Yields exactly one record, the bootloader version, keyed by this bootloader's
            // instance key.
            yield return dataFactory.CreateData(BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }
    }
}
