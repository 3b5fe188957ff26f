/*
 * Is the entry point through which the rest of the program drives Kauai hardware. It owns one
 * devices provider and routes polling, presets, control and temperature data, LED colour, firmware
 * updates and arrival events to the devices or bootloaders that provider yields. Incoming data is
 * matched to a device by type info and serial number, and is dropped when nothing matches. Polling
 * visits every running device and then every attached bootloader, collecting failures so one
 * faulty device does not stop the rest, and throws them together at the end. Bootloaders are
 * opened for each operation and disposed right after it.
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
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Utils;
    using CyvaVan.Module.ProDevices.Common;
    using HidSharp;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal class KauaiDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        #region Fields

        private readonly KauaiDevicesProvider devicesProvider;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="KauaiDeviceComponent" /> class
        /// </summary>
        public KauaiDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            // The factory receives the communicator so each running device it creates can send
            // data.
            devicesProvider = new KauaiDevicesProvider(new KauaiDeviceFactory(communicator), initialDeviceMonitor);
        }

        #endregion Constructors

        #region Methods

        /// <inheritdoc />
        public async Task Accept(ISensorVisitor visitor)
        {
            // Failures are collected instead of thrown at once so every device and bootloader is
            // still visited.
            List<Exception> exceptions = new List<Exception>();

            foreach (IKauaiDevice device in devicesProvider.GetDevices())
            {
                try
                {
                    if (device != null)
                    {
                        await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                        // Runs only after the visit succeeds. If Accept throws, this device's
                        // temperature update is skipped for this pass.
                        device.UpdateExternalTemperature();
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // Called after every running device has been visited and before any bootloader is
            // handled.
            devicesProvider.RemoveDisconnectedDevices();

            foreach (HidDevice device in devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    // A bootloader is opened only for this visit and disposed even if Accept
                    // throws. A wrapper holding no bootloader is skipped.
                    using (var bootloader = devicesProvider.OpenBootloaderDevice(device))
                    {
                        if (bootloader.Bootloader != null)
                        {
                            bootloader.Bootloader.Accept(visitor);
                        }
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            if (exceptions.Count > 0)
            {
                // With three failing devices, for example, one AggregateException with three inner
                // exceptions is thrown after both loops end. With none, the method completes
                // normally.
                throw new AggregateException(exceptions);
            }
        }

        /// <inheritdoc />
        public void SetDevicePreset()
        {
            foreach (IKauaiDevice device in devicesProvider.GetDevices())
            {
                // Devices that do not implement IPresetable are skipped without error.
                if (device is IPresetable presetableDevice)
                {
                    presetableDevice.SetDevicePreset();
                }
            }
        }

        /// <inheritdoc />
        public void ProcessControlData(DeviceCommunicationData data)
        {
            var deviceInfo = data.DeviceInfo;

            // Data for the bootloader type or any other device type is ignored; only running Kauai
            // devices take control data.
            if (deviceInfo.DeviceTypeInfo.Equals(KauaiDeviceDefinition.DistinguishInfo))
            {
                IKauaiDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);

                // An unknown serial gives null here, and the data is dropped silently.
                device?.ProcessControlData(data);
            }
        }

        /// <inheritdoc />
        public void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            var deviceInfo = data.DeviceInfo;

            if (deviceInfo.DeviceTypeInfo.Equals(KauaiDeviceDefinition.DistinguishInfo))
            {
                IKauaiDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);

                device?.ProcessExternalTemperatureData(data);
            }
        }

        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            var devices = devicesProvider.GetDevices();

            foreach (var device in devices)
            {
                // The same settings and colour go to every device; null entries are skipped.
                device?.SetAllLeds(settings, color);
            }
        }

        /// <inheritdoc />
        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            // Each attached bootloader is opened in turn to read its serial. Only the one matching
            // the data's serial is updated; with no match nothing happens. Exceptions here are not
            // caught and reach the caller.
            foreach (HidDevice device in devicesProvider.EnumerateBootloaders())
            {
                using (var bootloader = devicesProvider.OpenBootloaderDevice(device))
                {
                    if (bootloader.Bootloader != null)
                    {
                        if (bootloader.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                        {
                            HandleFirmwareUpdate(bootloader.Bootloader, data, progressDataVisitor);
                        }
                    }
                }
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// On device arrival handler for device and bootloaders
        /// </summary>
        public Task OnDeviceArrival()
        {
            // Enumeration runs synchronously, before the already completed task is returned.
            devicesProvider.EnumerateDevices(preserveDisconnectedDevices: true);

            return CompletedTask.Empty;
        }

        private void HandleFirmwareUpdate(IKauaiBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            // Built from the same parts KauaiBootloader uses for its InstanceKey, so progress and
            // errors appear under the bootloader's key.
            var deviceInfo = new DeviceInstance(KauaiDeviceDefinition.BootloaderDistinguishInfo, bootloader.Serial);
            var progressDataBuilder = new DeviceCommunicationDataFactory(deviceInfo, ProDevicePathTokenParser.Instance);
            // The data payload carries the firmware file name as bytes.
            string fileName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);

            // The returned task is waited on here, so the update ends before the using block
            // disposes the bootloader and any failure reaches the caller.
            bootloader.RunFirmwareUpdate(fileName,
                (int percents) =>
                {
                    // Each progress percentage becomes one Percents item sent straight to the
                    // visitor.
                    visitor.Visit(progressDataBuilder.CreateData(
                        percents,
                        ProDeviceFirmwareUpdateProgressType.Percents));
                },
                (string errorDescr) =>
                {
                    // Update-library errors caught by the bootloader arrive here as text and are
                    // sent as an Error item instead of being thrown.
                    visitor.Visit(progressDataBuilder.CreateData(
                        errorDescr,
                        ProDeviceFirmwareUpdateProgressType.Error));
                }).GetAwaiter().GetResult();
        }
        #endregion Methods
    }
}
