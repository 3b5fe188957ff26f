/*
 * Entry point for the Surtur family: it owns one devices provider, built with a factory holding
 * the communicator, and sends each call on to the provider's devices or bootloaders. Accept visits
 * every device, then prunes disconnected ones, then opens each enumerated bootloader briefly to
 * visit it, gathering failures so one faulty device does not stop the rest. Firmware updates find
 * the bootloader whose serial matches the request and run the update while it is open. Control
 * data is routed by serial.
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
using CyvaVan.Module.ProDevices;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Surtur
{
    internal class SurturDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        private readonly SurturDevicesProvider devicesProvider;

        public SurturDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            this.devicesProvider = new SurturDevicesProvider(new SurturDeviceFactory(communicator), initialDeviceMonitor);
        }

        public async Task Accept(ISensorVisitor visitor)
        {
            // Failures are collected instead of thrown, so every device and bootloader still gets
            // visited; they surface together as one AggregateException at the end.
            List<Exception> exceptions = new List<Exception>();
            foreach (ISurturDevice device in this.devicesProvider.GetDevices())
            {
                try
                {
                    await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                    // Reached only if Accept did not throw for this device.
                    device.UpdateExternalTemperature();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            this.devicesProvider.RemoveDisconnectedDevices();

            foreach (HidDevice item in this.devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    // Each bootloader is opened only for this visit and disposed at the end of the
                    // using block; a wrapper with a null Bootloader is skipped.
                    using (var bootloaderWrapper = this.devicesProvider.OpenBootloaderDevice(item))
                    {
                        if (bootloaderWrapper.Bootloader != null)
                            bootloaderWrapper.Bootloader.Accept(visitor);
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

        public void SetDevicePreset()
        {
            foreach (ISurturDevice device in this.devicesProvider.GetDevices())
            {
                // Devices that do not implement IPresetable are skipped silently.
                var presetable = device as IPresetable;
                if (presetable != null)
                    presetable.SetDevicePreset();
            }
        }

        public void ProcessControlData(DeviceCommunicationData data)
        {
            DeviceInstance info = data.DeviceInfo;
            // Either type info is accepted because a device and its LED part share one serial;
            // data for an unknown serial is dropped.
            if (info.DeviceTypeInfo.Equals(SurturDeviceDefinition.DistinguishInfo)
                || info.DeviceTypeInfo.Equals(SurturDeviceDefinition.LedDistinguishInfo))
            {
                ISurturDevice progeDevice = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (progeDevice != null)
                    progeDevice.ProcessControlData(data);
            }
        }

        public void SetAllFans100Percents()
        {
            // No per-device catch here, so an exception from one device stops the loop for the
            // devices after it.
            foreach (ISurturDevice device in this.devicesProvider.GetDevices())
            {
                device.SetAllFans100Percents();
            }
        }

        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            // As with fans, an exception ends the loop early.
            foreach (ISurturDevice device in this.devicesProvider.GetDevices())
            {
                device.SetAllLeds(settings, color);
            }
        }

        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            // Every enumerated bootloader is opened and disposed, matching or not; each one whose
            // Serial equals the requested serial is updated, and exceptions propagate to the
            // caller.
            foreach (HidDevice item in this.devicesProvider.EnumerateBootloaders())
            {
                using (var bootloaderWrapper = this.devicesProvider.OpenBootloaderDevice(item))
                {
                    if (bootloaderWrapper.Bootloader != null)
                        if (bootloaderWrapper.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                            this.HandleFirmwareUpdate(bootloaderWrapper.Bootloader, data, progressDataVisitor);
                }
            }
        }

        public Task OnDeviceArrival()
        {
            // Enumeration runs synchronously, so the returned task is already complete.
            this.devicesProvider.EnumerateDevices(true);
            return CompletedTask.Empty;
        }

        private void HandleFirmwareUpdate(ISurturBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            // Progress and error items are keyed by the bootloader type info and the bootloader's
            // own serial.
            DeviceCommunicationDataFactory factory =
            new DeviceCommunicationDataFactory(new DeviceInstance(
            SurturDeviceDefinition.BootloaderDistinguishInfo, bootloader.Serial),
            ProDevicePathTokenParser.Instance);
            // The request payload bytes are decoded into the firmware file name passed to
            // RunFirmwareUpdate.
            string message = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            // The returned task is waited on, so the update ends before the wrapper disposes the
            // bootloader, and a faulted task throws here.
            bootloader.RunFirmwareUpdate(
            message,
            (p) => visitor.Visit(factory.CreateData(p, ProDeviceFirmwareUpdateProgressType.Percents)),
            (s) => visitor.Visit(factory.CreateData(s, ProDeviceFirmwareUpdateProgressType.Error))).GetAwaiter().GetResult();
        }
    }
}
