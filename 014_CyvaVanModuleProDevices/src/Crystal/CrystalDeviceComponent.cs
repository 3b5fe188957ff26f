/*
 * Exposes Crystal fan and LED devices and their bootloaders to the host module, routing sensor
 * visits, control and temperature messages, presets and firmware updates through one
 * CrystalDevicesProvider built with a CrystalDeviceFactory. Accept visits every connected device,
 * prunes unplugged ones, then opens each enumerated bootloader only long enough to visit it.
 * Control and external temperature messages are filtered by device type and dispatched by serial
 * number. Firmware updates pick the bootloader whose serial matches the request and decode the
 * firmware path from the message bytes.
 */
namespace CyvaVan.Module.ProDevices.Crystal
{
    using Common;
    using CyvaVan.Common.Shared.Communication;
    using CyvaVan.Common.Shared.DataSerialization;
    using CyvaVan.Common.Shared.DataSerialization.ProDevices;
    using CyvaVan.Common.Shared.DevicesData;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.DevicesDefinitions.ProDevices;
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using HidSharp;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal class CrystalDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        /// <summary>
        /// Owns device discovery and caching; every public method reads devices from it instead of
        /// keeping its own list.
        /// </summary>
        private readonly CrystalDevicesProvider devicesProvider;

        public CrystalDeviceComponent(
            IProDeviceCommunicationProvider communicator,
            IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            // Only the factory receives the communicator, which it passes to each CrystalDevice it
            // builds; the provider gets the settings monitor.
            this.devicesProvider = new CrystalDevicesProvider(new CrystalDeviceFactory(communicator), initialDeviceMonitor);
        }

        public async Task Accept(ISensorVisitor visitor)
        {
            // Failures are collected instead of thrown at once, so one faulty device does not stop
            // the remaining devices and bootloaders from being visited.
            var exceptions = new List<Exception>();
            foreach (var device in this.devicesProvider.GetDevices())
            {
                try
                {
                    await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);

                    // Runs only after a successful visit; if Accept throws, the temperature update
                    // for that device is skipped.
                    device.UpdateExternalTemperature();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            //// Cleanup of unplugged devices
            this.devicesProvider.RemoveDisconnectedDevices();

            foreach (var bootloaderDevice in this.devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    // The bootloader is opened per visit and disposed right after, so no handle
                    // stays open between Accept calls; a null Bootloader is simply not visited.
                    using (var bootloader = this.devicesProvider.OpenBootloaderDevice(bootloaderDevice))
                    {
                        bootloader.Bootloader?.Accept(visitor);
                    }
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            // Thrown once at the end, so callers see the failures from both loops together; with
            // no failures the method completes normally.
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        public void SetDevicePreset()
        {
            foreach (var device in this.devicesProvider.GetDevices())
            {
                // Only devices that implement IPresetable are preset; the rest are skipped without
                // error.
                if (device is IPresetable settable)
                {
                    settable.SetDevicePreset();
                }
            }
        }

        public void ProcessControlData(DeviceCommunicationData data)
        {
            // Both the standard and the LED Crystal variants are accepted; messages for any other
            // device type are ignored.
            if (data.DeviceInfo.DeviceTypeInfo.Equals(CrystalDeviceDefinition.DistinguishInfo) ||
                data.DeviceInfo.DeviceTypeInfo.Equals(CrystalDeviceDefinition.LedDistinguishInfo))
            {
                var device = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                // When no device comes back for the serial, the null-conditional call drops the
                // message.
                device?.ProcessControlData(data);
            }
        }

        public void SetAllFans100Percents()
        {
            foreach (var device in this.devicesProvider.GetDevices())
            {
                device.SetAllFans100Percents();
            }
        }

        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            foreach (var device in this.devicesProvider.GetDevices())
            {
                device.SetAllLeds(settings, color);
            }
        }

        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            foreach (var bootloaderDevice in this.devicesProvider.EnumerateBootloaders())
            {
                // Every enumerated bootloader is opened and disposed, including ones whose serial
                // does not match the request.
                using (var bootloaderWrapper = this.devicesProvider.OpenBootloaderDevice(bootloaderDevice))
                {
                    if (bootloaderWrapper.Bootloader != null)
                    {
                        // A request for serial X updates only the bootloader reporting Serial X;
                        // if none matches, nothing happens and no error is raised.
                        if (bootloaderWrapper.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                        {
                            this.HandleFirmwareUpdate(bootloaderWrapper.Bootloader, data, progressDataVisitor);
                        }
                    }
                }
            }
        }

        public void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            if (data.DeviceInfo.DeviceTypeInfo.Equals(CrystalDeviceDefinition.DistinguishInfo) ||
                data.DeviceInfo.DeviceTypeInfo.Equals(CrystalDeviceDefinition.LedDistinguishInfo))
            {
                var device = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                device?.ProcessExternalTemperatureData(data);
            }
        }

        private void HandleFirmwareUpdate(ICrystalBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            // Progress data is keyed by the bootloader's distinguish info and serial, not the
            // original device's.
            var factory = new DeviceCommunicationDataFactory(
                new DeviceInstance(CrystalDeviceDefinition.BootloaderDistinguishInfo, bootloader.Serial),
                ProDevicePathTokenParser.Instance);

            // The message payload carries the firmware file path as bytes.
            var firmwareUpdatePath = ByteDataDeserializer.ConvertStringFromBytes(data.Data);

            // Blocks the calling thread until the update task finishes; progress percentages and
            // error strings both reach the visitor as firmware update progress data.
            bootloader.RunFirmwareUpdate(
                firmwareUpdatePath,
                progress => visitor.Visit(factory.CreateData(progress, ProDeviceFirmwareUpdateProgressType.Percents)),
                slip => visitor.Visit(factory.CreateData(slip, ProDeviceFirmwareUpdateProgressType.Error))).GetAwaiter().GetResult();
        }

        public Task OnDeviceArrival()
        {
            // Enumeration runs synchronously here, so an already completed task is returned.
            this.devicesProvider.EnumerateDevices(true);

            return CompletedTask.Empty;
        }
    }
}
