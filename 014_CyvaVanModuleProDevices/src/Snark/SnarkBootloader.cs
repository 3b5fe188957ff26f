/*
 * Represents a Snark unit running its bootloader rather than its firmware. It identifies itself by
 * the bootloader type info plus its serial, reports only the bootloader version as data, and
 * flashes a firmware file through the Antigua update process over the inherited HID connection.
 * Progress and the two recognised kinds of update error go back to the caller as callbacks rather
 * than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;
using FirmwareUpdateLib.Antigua;
using FirmwareUpdateLib.Barbuda;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Snark
{
    /// <inheritdoc cref="ISnarkBootloader" />
    internal class SnarkBootloader : ProDeviceBootloader, ISnarkBootloader
    {
        /// <summary>
        /// Set once in the constructor by pairing the bootloader type info with Serial, which the
        /// base constructor has already filled in.
        /// </summary>
        private readonly DeviceInstance _instanceKey;

        /// <summary>
        ///     Initializes a new instance of the <see cref="SnarkBootloader" /> class.
        /// </summary>
        /// <param name="device">The HID device.</param>
        /// <param name="provider">The provider for PRO devices.</param>
        internal SnarkBootloader(HidDevice device, IProDevicesProviderBase provider) : base(device, provider)
        {
            _instanceKey = new DeviceInstance(SnarkDeviceDefinition.BootloaderDistinguishInfo, Serial);
        }

        /// <inheritdoc />
        public override DeviceInstance InstanceKey => _instanceKey;

        /// <inheritdoc />
        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged,
            Action<string> onError)
        {
            // The method has no await, so the whole update runs on the caller's thread before the
            // returned task completes. The cast requires the inherited connection to implement
            // IHidCommunication.
            var process = new AntiguaFirmwareUpdateProcess((IHidCommunication) hidCommunication, fileName);
            process.ProgressChanged += (o, e) => onProgressChanged(e.Percents);
            try
            {
                process.UpdateFirmware();
            }
            catch (FirmwareUpdateException e)
            {
               // Only these two exception types become onError calls, with their error value
               // converted to text; any other exception faults the returned task.
               onError(e.Error.ToString());
            }
            catch (AntiguaUpdateException e)
            {
                onError(e.ExceptionType.ToString());
            }
        }

        /// <inheritdoc />
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            var factory = new DeviceCommunicationDataFactory(InstanceKey,
                ProDevicePathTokenParser.Instance);

            // The iterator is lazy: the factory and this single bootloader-version item are
            // created only when the caller enumerates.
            yield return factory.CreateData(BootloaderVersion,
                ProDeviceSensorType.BootloaderVersion);
        }
    }
}
