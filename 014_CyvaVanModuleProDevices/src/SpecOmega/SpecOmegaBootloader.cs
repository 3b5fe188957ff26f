/*
 * Represents a SpecOmega device running in bootloader mode: it identifies itself by the bootloader
 * type info and its serial, and reports its bootloader version as its only data item. It runs a
 * firmware update over the base class's HID communication. Progress from the update process goes
 * both to the caller's callback and to the base class. Two known update exception types are turned
 * into error strings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.ProDevices.Common;
using FirmwareUpdateLib.Antigua;
using FirmwareUpdateLib.Barbuda;
using HidSharp;

namespace CyvaVan.Module.ProDevices.SpecOmega
{
    internal class SpecOmegaBootloader : ProDeviceBootloader, ISpecOmegaBootloader
    {
        private readonly DeviceInstance instanceKey;
        
        internal SpecOmegaBootloader(HidDevice device, IProDevicesProviderBase provider)
            : base(device, provider)
        {
            // Built once here and returned by InstanceKey, so the key stays the same for the
            // object's whole life.
            this.instanceKey = new DeviceInstance(SpecOmegaDeviceDefinition.BootloaderDistinguishInfo, this.Serial);
        }

        public override DeviceInstance InstanceKey
        {
            get { return this.instanceKey; }
        }

        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
        {
            var process = new AntiguaFirmwareUpdateProcess(this.hidCommunication, fileName);
            // Each progress event is forwarded twice: first to the caller's callback, then to the
            // base class notification.
            process.ProgressChanged += (o, e) =>{
                onProgressChanged(e.Percents);
                this.OnPercentsChanged(e.Percents);
            };

            // Only these two exception types are reported through onError, as the text of their
            // error value; any other exception leaves the returned task faulted.
            try
            {
                process.UpdateFirmware();
            }
            catch (FirmwareUpdateException ex)
            {
                onError(ex.Error.ToString());
            }
            catch (AntiguaUpdateException ex)
            {
                onError(ex.ExceptionType.ToString());
            }
        }
        
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var factory = new DeviceCommunicationDataFactory(
                new DeviceInstance(
                    SpecOmegaDeviceDefinition.BootloaderDistinguishInfo,
                    this.Serial),
                ProDevicePathTokenParser.Instance);

            // The only item yielded, so a visitor of a bootloader sees just its bootloader
            // version.
            yield return factory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }
    }
}
