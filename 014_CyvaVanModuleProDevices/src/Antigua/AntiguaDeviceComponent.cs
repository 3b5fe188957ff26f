/*
 * Routes component calls to Antigua devices through one AntiguaDevicesProvider: visitor passes,
 * control and external temperature data, LED colors, presets, device arrival and firmware updates.
 * Accept visits every cached device and then every bootloader currently on the HID bus. It catches
 * each failure so one device cannot stop the others, and throws them together at the end. Incoming
 * data is acted on only when its device type equals the Antigua definition, and the device is then
 * found by serial. Device arrival re-enumerates with disconnected devices kept, and the next
 * Accept disposes them after they have been visited once more.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;
using ProDeviceFirmwareUpdateProgressType = CyvaVan.Common.DevicesDefinitions.ProDevices.Enums.ProDeviceFirmwareUpdateProgressType;

namespace CyvaVan.Module.ProDevices.Antigua
{
    internal class AntiguaDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        private readonly AntiguaDevicesProvider devicesProvider;

        public AntiguaDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            // The provider owns the caches of devices and bootloaders; every method below reaches
            // devices only through it.
            this.devicesProvider = new AntiguaDevicesProvider(new AntiguaDeviceFactory(communicator), initialDeviceMonitor);
        }
        
        public async Task Accept(ISensorVisitor visitor)
        {
            // Failures are collected instead of rethrown so that later devices and bootloaders
            // still get visited.
            var exceptions = new List<Exception>();
            foreach (var device in this.devicesProvider.GetDevices())
            {
                try
                {
                    if (device != null)
                    {
                        await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                        // Runs only after the visit succeeds; if Accept throws, this device's
                        // temperature update is skipped for this pass.
                        device.UpdateExternalTemperature();
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // remove here. Remove where it was disabled can cause that it is removed from all processing
            this.devicesProvider.RemoveDisconnectedDevices();

            // Bootloaders are listed fresh from HID on every pass; disposing the wrapper ends each
            // visit, and Bootloader is null when none could be opened for the path.
            foreach (var device in this.devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    using (var wrapper = this.devicesProvider.OpenBootloaderDevice(device))
                    {
                        if (wrapper.Bootloader != null)
                        {
                            wrapper.Bootloader.Accept(visitor);
                        }
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // Thrown only after both loops finish, so the visitor has already seen every device
            // that did not fail.
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        /// <summary>
        /// Only devices that implement IPresetable take part; the others are skipped.
        /// </summary>
        public void SetDevicePreset()
        {
            foreach (var device in this.devicesProvider.GetDevices())
            {
                if (device is IPresetable)
                {
                    (device as IPresetable).SetDevicePreset();
                }
            }
        }
        
        public void ProcessControlData(DeviceCommunicationData data)
        {
            // Data meant for other device types is ignored without error.
            if (data.DeviceInfo.DeviceTypeInfo.Equals(AntiguaDeviceDefinition.DistinguishInfo))
            {
                // An unknown serial yields no device, so the data is dropped.
                var device = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
                {
                    device.ProcessControlData(data);
                }
            }
        }

        public void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            if (data.DeviceInfo.DeviceTypeInfo.Equals(AntiguaDeviceDefinition.DistinguishInfo))
            {
                var device = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
                {
                    device.ProcessExternalTemperatureData(data);
                }
            }
        }

        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            foreach (var device in this.devicesProvider.GetDevices())
            {
                if (device != null)
                {
                    device.SetAllLeds(settings, color);
                }
            }
        }
        
        /// <summary>
        /// Every bootloader is opened to compare serials; only the one whose serial matches the
        /// data's serial is updated, and nothing happens if none matches.
        /// </summary>
        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            foreach (var device in this.devicesProvider.EnumerateBootloaders())
            {
                using (var wrapper = this.devicesProvider.OpenBootloaderDevice(device))
                {
                    if (wrapper.Bootloader != null && wrapper.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                    {
                        this.HandleFirmwareUpdate(wrapper.Bootloader, data, progressDataVisitor);
                    }
                }
            }
        }

        private void HandleFirmwareUpdate(IAntiguaBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            // Progress is reported under the bootloader's definition and serial, not the running
            // device's.
            var factory = new DeviceCommunicationDataFactory(new DeviceInstance(AntiguaDeviceDefinition.BootloaderDistinguishInfo, bootloader.Serial), CyvaVan.Common.Shared.DataSerialization.ProDevices.ProDevicePathTokenParser.Instance);
            // The payload is the firmware file path, encoded as a string.
            var firmwarePath = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            // Blocks until the update finishes; percentages and error text each reach the visitor
            // as their own data item.
            bootloader.RunFirmwareUpdate(firmwarePath, 
                p => visitor.Visit(factory.CreateData(p, ProDeviceFirmwareUpdateProgressType.Percents)),
                s => visitor.Visit(factory.CreateData(s, ProDeviceFirmwareUpdateProgressType.Error))).GetAwaiter().GetResult();
        }


        /// <summary>
        /// Missing devices are marked disconnected instead of disposed, so they stay in GetDevices
        /// until Accept calls RemoveDisconnectedDevices.
        /// </summary>
        public Task OnDeviceArrival()
        {
            this.devicesProvider.EnumerateDevices(preserveDisconnectedDevices: true);
            return CompletedTask.Empty;
        }
    }
}
