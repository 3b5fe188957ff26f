/*
 * Represents a device running in bootloader mode. Its identity key is built once from the
 * bootloader distinguishing info and the serial. RunFirmwareUpdate drives a Barbuda firmware
 * update process over the inherited HID communication and sends each progress percentage both to
 * the caller and to OnPercentsChanged. Device data is a single bootloader-version record. The
 * update method contains no await, so the whole update runs inside the call and the returned task
 * is already finished.
 */
namespace CyvaVan.Module.ProDevices.Barbuda
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Module.ProDevices.Common;
    using FirmwareUpdateLib.Barbuda;
    using HidSharp;

    /// <summary>
    /// Bootloader class.
    /// </summary>
    internal class BarbudaBootloader : ProDeviceBootloader, IBarbudaBootloader
    {
        private readonly DeviceInstance instanceKey;

        /// <summary>
        /// Initializes a new instance of the <see cref="BarbudaBootloader"/> class.
        /// </summary>
        /// <param name="device"><see cref="HidDevice"/> as device.</param>
        /// <param name="provider"><see cref="IProDevicesProviderBase"/> as provider.</param>
        internal BarbudaBootloader(HidDevice device, IProDevicesProviderBase provider)
            : base(device, provider)
        {
            // Built once here from this.Serial, so the serial must already be set by the base
            // constructor; InstanceKey then returns this same object every time.
            this.instanceKey = new DeviceInstance(BarbudaDeviceDefinition.BootloaderDistinguishInfo, this.Serial);
        }

        /// <summary>
        /// Gets InstanceKey.
        /// </summary>
        public override DeviceInstance InstanceKey
        {
            get
            {
                return instanceKey;
            }
        }

        /// <summary>
        /// RunFirmwareUpdate.
        /// </summary>
        /// <param name="fileName"><see cref="string"/> as fileName.</param>
        /// <param name="onProgressChanged"><see cref="System.Action{int}"/> as onProgressChanged.</param>
        /// <param name="onError"><see cref="System.Action{string}"/> as onError.</param>
        /// <returns><see cref="Task"/>.</returns>
        public override async Task RunFirmwareUpdate(string fileName, System.Action<int> onProgressChanged, System.Action<string> onError)
        {
            var fwProcess = new BarbudaFirmwareUpdateProcess(this.hidCommunication, fileName);

            // Subscribed before UpdateFirmware starts, so every progress step reaches the caller's
            // callback first and then OnPercentsChanged.
            fwProcess.ProgressChanged += (o, e) =>
            {
                onProgressChanged(e.Percents);
                this.OnPercentsChanged(e.Percents);
            };

            try
            {
                fwProcess.UpdateFirmware();
            }
            catch (FirmwareUpdateException exception)
            {
                // Only FirmwareUpdateException is caught, and its Error value is reported as text;
                // any other exception escapes and leaves the returned task faulted.
                onError(exception.Error.ToString());
            }
        }

        /// <summary>
        /// GetDeviceData.
        /// </summary>
        /// <returns><see cref="IEnumerable{DeviceCommunicationData}"/>.</returns>
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var factory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
            // Produces exactly one record, tagged as bootloader version under this device's
            // instance key.
            yield return factory.CreateData(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }
    }
}
