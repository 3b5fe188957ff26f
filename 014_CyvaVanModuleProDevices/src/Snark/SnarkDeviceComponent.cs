/*
 * Exposes all Snark units, in normal mode and in bootloader mode, to the host as one device
 * component. A single provider, created in the constructor with a Snark factory, tracks the units.
 * Reading, presets, control data, setting every LED and device arrival go to normal-mode devices.
 * Reading and firmware updates also reach bootloaders, each opened through a disposable guard for
 * the duration of the call. Reading carries on past per-device failures and reports them all
 * together at the end.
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

namespace CyvaVan.Module.ProDevices.Snark
{
    /// <inheritdoc cref="IDeviceComponent" />
    internal class SnarkDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        private readonly SnarkDevicesProvider devicesProvider;

        /// <inheritdoc />
        public SnarkDeviceComponent(IProDeviceCommunicationProvider communicator,
            IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            devicesProvider = new SnarkDevicesProvider(new SnarkDeviceFactory(communicator), initialDeviceMonitor);
        }

        /// <inheritdoc />
        public async Task Accept(ISensorVisitor visitor)
        {
            // Failures are collected instead of thrown, so one faulty device does not stop the
            // others from being read. They are rethrown together after the bootloader pass.
            var exceptions = new List<Exception>();
            foreach (var snarkDevice in devicesProvider.GetDevices())
            {
                try
                {
                    await snarkDevice.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                    // This runs only when Accept did not throw for this device.
                    snarkDevice.UpdateExternalTemperature();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            // Cleanup runs after the device pass and before bootloaders are scanned, even when
            // some devices failed.
            devicesProvider.RemoveDisconnectedDevices();
            foreach (var bootloader in devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    // The guard is disposed even when Accept throws; a guard with a null
                    // Bootloader is skipped.
                    using (var guard = devicesProvider.OpenBootloaderDevice(bootloader))
                    {
                        if (guard.Bootloader != null)
                            guard.Bootloader.Accept(visitor);
                    }
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            if (exceptions.Count > 0)
                throw new AggregateException(exceptions);
        }

        /// <inheritdoc />
        public void SetDevicePreset()
        {
            IEnumerable<ISnarkDevice> devices = devicesProvider.GetDevices();
            // Devices that do not implement IPresetable are skipped without error.
            foreach (var device in devices)
                if (device is IPresetable)
                    (device as IPresetable).SetDevicePreset();
        }
        
        /// <inheritdoc />
        public void ProcessControlData(DeviceCommunicationData data)
        {
            // Only data addressed to normal-mode Snark units is handled. An unknown serial gives
            // null, and the data is then dropped.
            if (data.DeviceInfo.DeviceTypeInfo.Equals(SnarkDeviceDefinition.DistinguishInfo))
            {
                var device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                device?.ProcessControlData(data);
            }
        }

        /// <inheritdoc />
        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            var devices = devicesProvider.GetDevices();
            foreach (var device in devices)
            {
                device.SetAllLeds(settings, color);
            }
        }

        /// <inheritdoc />
        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            foreach (var bootloader in devicesProvider.EnumerateBootloaders())
            {
                using (var guard = devicesProvider.OpenBootloaderDevice(bootloader))
                {
                    if (guard.Bootloader != null)
                    {
                        // Each bootloader is opened in turn to compare serials. The update runs on
                        // the match inside its guard, and exceptions from it are not caught here.
                        if (guard.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                            HandleFirmwareUpdate(guard.Bootloader, data, progressDataVisitor);
                    }
                }
            }
        }

        private void HandleFirmwareUpdate(ISnarkBootloader bootloader, DeviceCommunicationData data,
            ISensorVisitor visitor)
        {
            // Progress and error items are tagged with the bootloader's own instance, not the
            // normal device's, which matches the key SnarkBootloader reports.
            var factory = new DeviceCommunicationDataFactory(
                new DeviceInstance(SnarkDeviceDefinition.BootloaderDistinguishInfo,
                    bootloader.Serial),
                ProDevicePathTokenParser.Instance);

            //Firmware update progress
            var fileName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            // The returned task is waited on, so progress and error callbacks reach the visitor
            // before this method returns, and a faulted task throws here.
            bootloader.RunFirmwareUpdate(fileName,
                (progress) =>
                {
                    visitor.Visit(factory.CreateData(
                        progress, ProDeviceFirmwareUpdateProgressType.Percents));
                },
                (s =>
                {
                    visitor.Visit(factory.CreateData(s, ProDeviceFirmwareUpdateProgressType.Error));
                })
            ).GetAwaiter().GetResult();
        }

        /// <inheritdoc />
        public Task OnDeviceArrival()
        {
            // Enumeration runs synchronously, so the returned task is already complete.
            devicesProvider.EnumerateDevices(true);
            return CompletedTask.Empty;
        }
    }
}
