/*
 * Entry point for Revenant devices. It owns a provider built on the Revenant factory and
 * dispatches reads, control data, external temperatures, presets, fan and LED overrides and
 * firmware updates to the devices or bootloaders that provider knows. A read visits every normal
 * device, prunes disconnected ones, then opens each enumerated bootloader in turn. Firmware
 * updates go to the bootloader whose serial matches the request and finish inside the call, with
 * progress and errors reported through the visitor.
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

namespace CyvaVan.Module.ProDevices.Revenant
{
    internal class RevenantDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
    {
        private readonly RevenantDevicesProvider devicesProvider;
        public RevenantDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        {
            devicesProvider = new RevenantDevicesProvider(new RevenantDeviceFactory(communicator), initialDeviceMonitor);
        }
        public async Task Accept(ISensorVisitor visitor)
        {
            // Failures are collected so that one failing device or bootloader does not stop the
            // others from being visited.
            List<Exception> exceptions = new List<Exception>();
            foreach (IRevenantDevice device in devicesProvider.GetDevices())
            {
                try
                {
                    await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                    // Runs only if Accept succeeded, so a device that throws gets no temperature
                    // update on this pass.
                    device.UpdateExternalTemperature();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }
            // Pruning happens after the normal devices are read and before the bootloaders are
            // enumerated.
            devicesProvider.RemoveDisconnectedDevices();
            foreach (HidSharp.HidDevice device in devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    // The wrapper is disposed after each visit, even when Accept throws. A null
                    // Bootloader means that device is skipped.
                    using (ProBootloaderGuardWrapper<IRevenantBootloader> bootloaderDevice = devicesProvider.OpenBootloaderDevice(device))
                    {
                        if (bootloaderDevice.Bootloader != null)
                        {
                            bootloaderDevice.Bootloader.Accept(visitor);
                        }
                    }
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }
            if (exceptions.Count > 0)
            {
                // Thrown only after both loops finish. With no failures the task completes
                // normally.
                throw new AggregateException(exceptions);
            }
        }
        public void SetDevicePreset()
        {
            foreach (IRevenantDevice device in devicesProvider.GetDevices())
            {
                // Devices that do not also implement IPresetable are skipped without notice.
                if (device is IPresetable)
                {
                    (device as IPresetable).SetDevicePreset();
                }
            }
        }
        public void ProcessControlData(DeviceCommunicationData data)
        {
            // Data for either the controller type or its LED type goes to the same device, looked
            // up by serial. Other types are ignored. An unknown serial gives null, and the call
            // then does nothing.
            if (data.DeviceInfo.DeviceTypeInfo.Equals(RevenantDeviceDefinition.DistinguishInfo)
                || data.DeviceInfo.DeviceTypeInfo.Equals(RevenantDeviceDefinition.LedDistinguishInfo))
            {
                IRevenantDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                device?.ProcessControlData(data);
            }
        }
        public void ProcessExternalTemperatureData(DeviceCommunicationData data)
        {
            if (data.DeviceInfo.DeviceTypeInfo.Equals(RevenantDeviceDefinition.DistinguishInfo)
                || data.DeviceInfo.DeviceTypeInfo.Equals(RevenantDeviceDefinition.LedDistinguishInfo))
            {
                IRevenantDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                device?.ProcessExternalTemperatureData(data);
            }
        }
        public void SetAllFans100Percents()
        {
            foreach (IRevenantDevice device in devicesProvider.GetDevices())
            {
                device.SetAllFans100Percents();
            }
        }
        public void SetAllLeds(IReadableSettings settings, RgbColor color)
        {
            foreach (IRevenantDevice device in devicesProvider.GetDevices())
            {
                device.SetAllLeds(settings, color);
            }
        }
        /// <summary>
        /// If no bootloader's serial matches, nothing happens. If several match, each is updated in
        /// turn.
        /// </summary>
        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
        {
            foreach (HidSharp.HidDevice innerDevice in devicesProvider.EnumerateBootloaders())
            {
                using (ProBootloaderGuardWrapper<IRevenantBootloader> bootloaderDevice = devicesProvider.OpenBootloaderDevice(innerDevice))
                {
                    if (bootloaderDevice.Bootloader != null)
                    {
                        if (bootloaderDevice.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                        {
                            // The update's task is waited on before the bootloader wrapper is
                            // disposed.
                            HandleFirmwareUpdate(bootloaderDevice.Bootloader, data, progressDataVisitor);
                        }
                    }
                }
            }
        }

        private void HandleFirmwareUpdate(IRevenantBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            DeviceCommunicationDataFactory dataFactory = new DeviceCommunicationDataFactory(new DeviceInstance(RevenantDeviceDefinition.BootloaderDistinguishInfo, bootloader.Serial), ProDevicePathTokenParser.Instance);
            // The request's payload is the firmware file name as bytes.
            string fileName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            try
            {
                // GetResult blocks until the update task ends and rethrows its original exception
                // rather than an AggregateException.
                bootloader.RunFirmwareUpdate(fileName, (p) =>
                {
                    visitor.Visit(dataFactory.CreateData(p, ProDeviceFirmwareUpdateProgressType.Percents));
                },
                     (s) =>
                     {
                         visitor.Visit(dataFactory.CreateData(s, ProDeviceFirmwareUpdateProgressType.Error));
                     }).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                // The failure is first sent to the visitor as an error item, then rethrown so the
                // caller sees it too.
                visitor.Visit(dataFactory.CreateData(e.Message, ProDeviceFirmwareUpdateProgressType.Error));
                throw;
            }
        }

        public Task OnDeviceArrival()
        {
            devicesProvider.EnumerateDevices(true);
            // Enumeration is synchronous, so an already completed task is returned.
            return CompletedTask.Empty;
        }
    }
}
