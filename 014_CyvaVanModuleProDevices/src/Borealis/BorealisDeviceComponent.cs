/*
 * Drives all Borealis devices and their bootloaders through a single BorealisDevicesProvider built
 * with the Borealis factory. Visits, presets, LED colors, control data, external temperature and
 * firmware updates are forwarded from here. Incoming data is routed only when its device type
 * equals the Borealis distinguish info, and then by serial number. Bootloaders are only used
 * inside a using block around OpenBootloaderDevice, so the wrapper closes them when the block
 * ends. A device arrival triggers a new enumeration.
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
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Borealis
{
    internal class BorealisDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        public BorealisDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            devicesProvider = new BorealisDevicesProvider(new BorealisDeviceFactory(communicator), initialDeviceMonitor);
        }

        /// <summary>
        /// Visits every running device, prunes disconnected ones, and then visits every bootloader.
        /// A failure on one device is collected instead of stopping the loop, so the rest are still
        /// visited.
        /// </summary>
        public async Task Accept(ISensorVisitor visitor)
        {
            var exceptions = new List<Exception>();

            foreach (var device in devicesProvider.GetDevices())
            {
                try
                {
                    if (device != null)
                    {
                        // The shared groups service singleton is passed in, and the external
                        // temperature update runs only after the visit of the same device
                        // succeeded.
                        await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                        device.UpdateExternalTemperature();
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            devicesProvider.RemoveDisconnectedDevices();

            foreach (var device in devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    // Disposing the wrapper closes the bootloader and disposes its guard lock,
                    // even when Accept throws.
                    using (var guardWrapper = devicesProvider.OpenBootloaderDevice(device))
                    {
                        if (guardWrapper.Bootloader != null)
                        {
                            guardWrapper.Bootloader.Accept(visitor);
                        }
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // All collected failures are rethrown together; for example, two failing devices and
            // one failing bootloader give one AggregateException with three inner exceptions.
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Only devices that implement IPresetable receive the preset; a null entry fails the type
        /// test and is skipped.
        /// </summary>
        public void SetDevicePreset()
        {
            foreach (var device in devicesProvider.GetDevices())
            {
                if (device is IPresetable)
                {
                    (device as IPresetable).SetDevicePreset();
                }
            }
        }

        public void ProcessControlData(DeviceCommunicationData data)
        {
            // Data addressed to other device types is ignored here.
            if (data.DeviceInfo.DeviceTypeInfo.Equals(BorealisDeviceDefinition.DistinguishInfo))
            {
                // A null result means no known device has this serial, and the data is dropped.
                var device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
                {
                    device.ProcessControlData(data);
                }
            }
        }

        /// <summary>
        /// Follows the same type and serial routing as ProcessControlData.
        /// </summary>
        public void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            if (data.DeviceInfo.DeviceTypeInfo.Equals(BorealisDeviceDefinition.DistinguishInfo))
            {
                var device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
                {
                    device.ProcessExternalTemperatureData(data);
                }
            }
        }

        /// <summary>
        /// The same settings and color go to every non-null device.
        /// </summary>
        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            foreach (var device in devicesProvider.GetDevices())
            {
                if (device != null)
                {
                    device.SetAllLeds(settings, color);
                }
            }
        }

        /// <summary>
        /// Every bootloader is opened and closed in turn, but only the one whose serial matches the
        /// target runs the update. Unlike Accept, any exception stops the loop and propagates.
        /// </summary>
        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            foreach (var device in devicesProvider.EnumerateBootloaders())
            {
                using (var guardWrapper = devicesProvider.OpenBootloaderDevice(device))
                {
                    if (guardWrapper.Bootloader != null)
                    {
                        if (guardWrapper.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                        {
                            HandleFirmwareUpdate(guardWrapper.Bootloader, data, progressDataVisitor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Progress and errors are keyed by the bootloader type info rather than the device type
        /// info. The payload bytes are decoded into the firmware file path, and the call blocks
        /// until the update task completes.
        /// </summary>
        private void HandleFirmwareUpdate(IBorealisBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            var dataFactory =
                new DeviceCommunicationDataFactory(new DeviceInstance(BorealisDeviceDefinition.BootloaderDistinguishInfo,
                    bootloader.Serial),
                    ProDevicePathTokenParser.Instance);

            var filePath = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            bootloader.RunFirmwareUpdate(filePath,
                p =>
                {
                    // Progress is cast to int before it is reported as a percentage.
                    visitor.Visit(dataFactory.CreateData((int)p, ProDeviceFirmwareUpdateProgressType.Percents));
                },
                s =>
                {
                    visitor.Visit(dataFactory.CreateData(s, ProDeviceFirmwareUpdateProgressType.Error));
                }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// The enumeration runs synchronously, so the returned task is already complete.
        /// </summary>
        public Task OnDeviceArrival()
        {
            devicesProvider.EnumerateDevices(true);
            return CompletedTask.Empty;
        }

        /// <summary>
        /// The one provider that every method here reads devices and bootloaders from.
        /// </summary>
        private readonly BorealisDevicesProvider devicesProvider;
    }
}
