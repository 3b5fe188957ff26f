/*
 * Bootloader for the Surtur family: it keys itself by the bootloader type info and its serial,
 * runs a firmware update over its HID link through the Barbuda update process, and reports its
 * bootloader version to visitors. The base class supplies the HID communication and serial; this
 * class adds the key, the update routine and the single data item.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Module.ProDevices.Common;
using FirmwareUpdateLib.Barbuda;
using HidSharp;
using System.Threading.Tasks;
using FirmwareUpdateLib.FirmwareUpdate;

namespace CyvaVan.Module.ProDevices.Surtur
{
    internal class SurturBootloader : ProDeviceBootloader, ISurturBootloader
    {
        private readonly DeviceInstance instanceKey;

        internal SurturBootloader(HidDevice device, IProDevicesProviderBase provider) : base(device, provider)
        {
            // Built once, after the base constructor has run, pairing the bootloader type info
            // with Serial.
            this.instanceKey = new DeviceInstance(SurturDeviceDefinition.BootloaderDistinguishInfo, this.Serial);
        }

        public override DeviceInstance InstanceKey
        {
            get { return this.instanceKey; }
        }

        /// <summary>
        /// With no await inside, the update runs synchronously and the task is already complete
        /// when returned; a FirmwareUpdateException becomes onError text, while any other exception
        /// faults the task.
        /// </summary>
        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
        {
            BarbudaFirmwareUpdateProcess firmwareUpdateProcess = new BarbudaFirmwareUpdateProcess(this.hidCommunication, fileName);
            firmwareUpdateProcess.ProgressChanged += (o, e) => onProgressChanged.Invoke(e.Percents);
            try
            {
                firmwareUpdateProcess.UpdateFirmware();
            }
            catch (FirmwareUpdateException ex)
            {
                onError.Invoke(ex.Error.ToString());
            }
        }

        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            DeviceCommunicationDataFactory dataFactory =
            new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
            // The bootloader version is reported under the FirmwareVersion sensor type, and it is
            // the only item yielded.
            yield return dataFactory.CreateData(this.BootloaderVersion, ProDeviceSensorType.FirmwareVersion);
        }
    }
}
