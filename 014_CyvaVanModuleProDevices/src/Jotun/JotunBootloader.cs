/*
 * Represents a Jotun device in bootloader mode: it keys itself by the bootloader distinguish info
 * plus serial, reports its bootloader version as sensor data, and flashes firmware through
 * BarbudaFirmwareUpdateProcess over the inherited HID communication.
 */
namespace CyvaVan.Module.ProDevices.Jotun
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Common;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using FirmwareUpdateLib.Barbuda;
    using FirmwareUpdateLib.FirmwareUpdate;
    using HidSharp;

    internal class JotunBootloader : ProDeviceBootloader, IJotunBootloader
    {
        private readonly DeviceInstance instanceKey;

        internal JotunBootloader(HidDevice device, IProDevicesProviderBase provider)
            : base(device, provider)
        {
            // Built once here and held readonly, so InstanceKey stays fixed for the object's
            // lifetime.
            this.instanceKey = new DeviceInstance(JotunDeviceDefinition.BootloaderDistinguishInfo, this.Serial);
        }

        public override DeviceInstance InstanceKey => this.instanceKey;

        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged,
            Action<string> onError)
        {
            var process = new BarbudaFirmwareUpdateProcess(this.hidCommunication, fileName);
            // Each progress event goes both to the caller's callback and to the inherited
            // OnPercentsChanged.
            process.ProgressChanged +=
                (o, e) =>
                {
                    onProgressChanged(e.Percents);
                    this.OnPercentsChanged(e.Percents);
                }
                ;

            try
            {
                // Runs synchronously, since the method contains no await, so the returned task is
                // already finished when the call returns.
                process.UpdateFirmware();
            }
            catch (FirmwareUpdateException e)
            {
                // Only FirmwareUpdateException becomes an onError call carrying its Error value as
                // text; any other exception faults the returned task.
                onError(e.Error.ToString());
            }
        }

        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var factory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
            // Yields one item, the bootloader version.
            yield return factory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }
    }
}
