/*
 * Acts as the module's entry point for SpecOmega hardware, holding one devices provider that
 * tracks both normal devices and bootloaders. Polling through Accept visits every device, prunes
 * the provider, then opens each bootloader in turn to visit it. Control, temperature, LED and
 * preset calls go to devices, and a firmware update goes to the bootloader whose serial matches
 * the request. Each bootloader is opened through a guard wrapper that is disposed as soon as that
 * one operation ends.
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
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.SpecOmega
{
    internal class SpecOmegaDeviceComponent : CyvaVan.Common.Shared.Communication.IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        private readonly SpecOmegaDevicesProvider devicesProvider;

        public SpecOmegaDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            this.devicesProvider = new SpecOmegaDevicesProvider(new SpecOmegaDeviceFactory(communicator), initialDeviceMonitor);
        }
        
        public async Task Accept(ISensorVisitor visitor)
        {
            // Failures are collected rather than thrown, so one faulty device does not stop the
            // others from being visited; all of them surface together at the end.
            var exceptions = new List<Exception>();
            foreach (var device in this.devicesProvider.GetDevices())
            {
                try
                {
                    await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                    device.UpdateExternalTemperature();
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // Runs after every device visit, whether or not any failed, and before bootloaders are
            // enumerated.
            this.devicesProvider.RemoveDisconnectedDevices();

            foreach (var hidDevice in this.devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    using (var bootloaderGuardWrapper = this.devicesProvider.OpenBootloaderDevice(hidDevice))
                    {
                        // The wrapper can hold no bootloader, in which case that HID device is
                        // skipped.
                        if (bootloaderGuardWrapper.Bootloader != null)
                        {
                            bootloaderGuardWrapper.Bootloader.Accept(visitor);
                        }
                    }
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }

            // Thrown only if at least one device or bootloader failed; otherwise Accept completes
            // normally.
            if (exceptions.Count > 0)
            {
                throw new AggregateException(exceptions);
            }
        }

        public void SetDevicePreset()
        {
            foreach (var device in this.devicesProvider.GetDevices())
            {
                // Devices that do not implement IPresetable are skipped without notice.
                if (device is IPresetable)
                {
                    ((IPresetable)device).SetDevicePreset();
                }
            }
        }

        public void ProcessControlData(DeviceCommunicationData data)
        {
            // Only data tagged with the normal device type info is handled. Bootloader data and
            // other types are ignored, as is a serial with no known device.
            if (data.DeviceInfo.DeviceTypeInfo.Equals(SpecOmegaDeviceDefinition.DistinguishInfo))
            {
                ISpecOmegaDevice specOmegaDevice = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (specOmegaDevice != null)
                {
                    specOmegaDevice.ProcessControlData(data);
                }
            }
        }
         
        public void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            // Filtered and routed the same way as control data.
            if (data.DeviceInfo.DeviceTypeInfo.Equals(SpecOmegaDeviceDefinition.DistinguishInfo))
            {
                ISpecOmegaDevice specOmegaDevice = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (specOmegaDevice != null)
                {
                    specOmegaDevice.ProcessExternalTemperatureData(data);
                }
            }
        }

        public void SetAllLeds(CyvaVan.Common.Shared.Settings.CachedSettings.IReadableSettings settings, RgbColor color)
        {
            // No exception is caught here, so a failure on one device stops the rest from getting
            // the colour.
            foreach (var device in this.devicesProvider.GetDevices())
            {
                device.SetAllLeds(settings, color);
            }
        }
            
        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            // Every bootloader is opened just to compare its serial. A failure in opening or
            // updating is not caught and ends the loop.
            foreach (var hidDevice in this.devicesProvider.EnumerateBootloaders())
            {
                using (var bootloaderGuardWrapper = this.devicesProvider.OpenBootloaderDevice(hidDevice))
                {
                    if (bootloaderGuardWrapper.Bootloader != null 
                        && bootloaderGuardWrapper.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                    {
                        this.HandleFirmwareUpdate(bootloaderGuardWrapper.Bootloader, data, progressDataVisitor);
                    }
                }
            }
        }

        private void HandleFirmwareUpdate(ISpecOmegaBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            // Progress and error reports are tagged with the bootloader's instance, not the normal
            // device's, as Percents or Error firmware-update data.
            var dataFactory = new DeviceCommunicationDataFactory(
                new DeviceInstance(
                    SpecOmegaDeviceDefinition.BootloaderDistinguishInfo,
                    bootloader.Serial),
                ProDevicePathTokenParser.Instance);

            // The request's payload bytes carry the firmware file name as a string.
            string fileName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            
            // The update is waited for, so any failure propagates to the caller.
            bootloader.RunFirmwareUpdate(fileName, p => visitor.Visit(dataFactory.CreateData(p, ProDeviceFirmwareUpdateProgressType.Percents)), s => visitor.Visit(dataFactory.CreateData(s, ProDeviceFirmwareUpdateProgressType.Error))).GetAwaiter().GetResult();
        }

        public Task OnDeviceArrival()
        {
            // Enumeration is done synchronously before the already completed task is returned.
            this.devicesProvider.EnumerateDevices(true);
            return CompletedTask.Empty;
        }

    }
}
