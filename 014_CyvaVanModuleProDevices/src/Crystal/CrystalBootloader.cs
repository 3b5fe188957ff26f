/*
 * Represents a Crystal device while it is in bootloader mode. It keys the instance by the
 * bootloader distinguish info plus the serial, and it runs firmware updates through the Barbuda
 * update process over the inherited HID communication. As device data it reports only the
 * bootloader version.
 */
namespace CyvaVan.Module.ProDevices.Crystal
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Module.ProDevices.Common;
    using FirmwareUpdateLib.Barbuda;
    using FirmwareUpdateLib.FirmwareUpdate;
    using HidSharp;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal class CrystalBootloader : ProDeviceBootloader, ICrystalBootloader
    {
        #region Fields

        private readonly DeviceInstance instanceKey;

        #endregion

        internal CrystalBootloader(HidDevice device, IProDevicesProviderBase provider)
            : base(device, provider)
        {
            // Built once here, so InstanceKey returns the same value for the object's lifetime.
            this.instanceKey = new DeviceInstance(CrystalDeviceDefinition.BootloaderDistinguishInfo, this.Serial);
        }

        public override DeviceInstance InstanceKey
        {
            get { return this.instanceKey; }
        }

        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
        {
            var barbudaFwUpdate = new BarbudaFirmwareUpdateProcess(this.hidCommunication, fileName);
            // The handler is attached before UpdateFirmware starts, so progress raised during the
            // update reaches both callbacks.
            barbudaFwUpdate.ProgressChanged += (o, e) =>
            {
                ////update UI
                onProgressChanged.Invoke(e.Percents);

                ////update internal progress bar
                this.OnPercentsChanged(e.Percents);
            };

            try
            {
                // There is no await in this method, so the update runs to completion inside this
                // call.
                barbudaFwUpdate.UpdateFirmware();
            }
            catch (FirmwareUpdateException exc)
            {
                // Only FirmwareUpdateException is turned into an onError message; any other
                // exception ends up in the returned task.
                onError.Invoke(exc.Error.ToString());
            }
        }

        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var factory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
            yield return factory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }
    }
}
