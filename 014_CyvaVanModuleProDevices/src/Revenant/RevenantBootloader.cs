/*
 * Represents a Revenant device in bootloader mode. Its instance key combines the bootloader
 * distinguish info with the serial. It runs a firmware update from a file over the inherited HID
 * communication and reports the bootloader version as its only data item. Update progress goes
 * both to the caller's callback and to OnPercentsChanged. A FirmwareUpdateException is handed to
 * the error callback as text rather than thrown.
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
using CyvaVan.Module.ProDevices.Common.FanDevice;
using FirmwareUpdateLib.FirmwareUpdate;
using HidSharp;
using FirmwareUpdateImpl = FirmwareUpdateLib.Barbuda.BarbudaFirmwareUpdateProcess;
using FirmwareUpdateException = FirmwareUpdateLib.Barbuda.FirmwareUpdateException;
using System.Threading.Tasks;

namespace CyvaVan.Module.ProDevices.Revenant
{
    internal class RevenantBootloader : ProDeviceBootloader, IRevenantBootloader
    {
        private readonly DeviceInstance instanceKey;
        public override DeviceInstance InstanceKey => instanceKey;
        internal RevenantBootloader(HidDevice device, IProDevicesProviderBase provider)
            : base(device, provider)
        {
            // Serial is read here, after the base constructor has run.
            instanceKey = new DeviceInstance(RevenantDeviceDefinition.BootloaderDistinguishInfo, Serial);
        }
        public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
        {
            FirmwareUpdateImpl newFirmare = new FirmwareUpdateImpl(hidCommunication, fileName);
            newFirmare.ProgressChanged += (o, e) =>
            {
                onProgressChanged(e.Percents);
                OnPercentsChanged(e.Percents);
            };
            try
            {
                // The method contains no await, so the update runs to completion inside the call.
                // Exceptions of any other type fault the returned task instead of reaching
                // onError.
                newFirmare.UpdateFirmware();
            }
            catch (FirmwareUpdateException err)
            {
                onError(err.Error.ToString());
            }
        }
        protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
        {
            DeviceCommunicationDataFactory dataFactory = new DeviceCommunicationDataFactory(InstanceKey, ProDevicePathTokenParser.Instance);
            // The data factory is keyed to this bootloader's instance, so the version is tagged
            // with the bootloader type and serial.
            yield return dataFactory.CreateData(BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
        }
    }
}
