/*
 * Represents a Kauai device while it is in bootloader mode. It keys itself by the bootloader type
 * info plus its serial number, reports its bootloader version as device data, and runs a firmware
 * update over the HID link it inherits from the base class. The update is driven by an Antigua
 * update process. Each progress event goes both to the caller's callback and to the base class's
 * percent notification. The two update-library exception types become error strings passed to the
 * caller rather than being rethrown.
 */
namespace CyvaVan.Module.ProDevices.Kauai
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Module.ProDevices.Common;
    using FirmwareUpdateLib.Antigua;
    using FirmwareUpdateLib.Barbuda;
    using HidSharp;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal class KauaiBootloader : ProDeviceBootloader, IKauaiBootloader
    {
        #region Fields

        /// <summary>
        /// Built once in the constructor and returned by InstanceKey, so the key stays the same for
        /// the object's lifetime.
        /// </summary>
        private readonly DeviceInstance instanceKey;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KauaiBootloader" /> class
        /// </summary>
        /// <param name="device">The device.</param>
        /// <param name="provider">The provider reference to update data for other wrapper</param>
        internal KauaiBootloader(HidDevice device, IProDevicesProviderBase provider)
            : base(device, provider)
        {
            // Serial is already set by the base constructor at this point. Using the bootloader
            // type info keeps this key apart from the one KauaiDevice builds for the same serial.
            instanceKey = new DeviceInstance(KauaiDeviceDefinition.BootloaderDistinguishInfo, Serial);
        }

        #endregion Constructors

        #region Properties

        /// <inheritdoc />
        public override DeviceInstance InstanceKey => instanceKey;

        #endregion Properties

        #region Methods

        /// <inheritdoc />
        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
        {
            var updater = new AntiguaFirmwareUpdateProcess(hidCommunication, fileName);
            // Each progress event is reported twice: once to the caller's callback and once
            // through the base class notification.
            updater.ProgressChanged += (o, e) =>
            {
                onProgressChanged(e.Percents);
                OnPercentsChanged(e.Percents);
            };
            try
            {
                // UpdateFirmware is called synchronously, so although the method is async, all
                // work is done before the returned task completes. Exceptions other than the two
                // caught types reach the caller through that task.
                updater.UpdateFirmware();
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

        /// <inheritdoc />
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var dataBuilder = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);

            // Exactly one item is yielded: the bootloader version under the BootloaderVersion
            // sensor type.
            yield return dataBuilder.CreateData(BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }

        #endregion Methods
    }
}
