/*
 * Presents every connected lightsaber and bootloader to the host as one component. A single
 * LightsabersDevicesProvider owns the device and bootloader lists, and every public method goes
 * through it. Accept visits each device and then each bootloader, collecting exceptions so that
 * one failure does not skip the rest. Control and temperature data are routed to a device by
 * serial number. A firmware update blocks until it finishes on the bootloader whose serial
 * matches.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Lightsabers
{
	internal class LightsabersDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
	{
        private readonly LightsabersDevicesProvider devicesProvider;

		public LightsabersDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
		{
			devicesProvider = new LightsabersDevicesProvider(new LightsabersDeviceFactory(communicator), initialDeviceMonitor);
		}
		
		public async Task Accept(ISensorVisitor visitor)
		{
            // Failures from both loops are gathered here and thrown together at the end, so later
            // devices and bootloaders are still visited.
            List<Exception> errors = new List<Exception>();
            using (var iter = devicesProvider.GetDevices().GetEnumerator())
            {
                ILightsabersDevice current;

                while (iter.MoveNext())
                {
                    current = iter.Current;
                    try
                    {
                        if (current != null)
                        {
                            await current.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);
                        }
                        // This runs in the same try as the visit, so if Accept throws, that
                        // device's temperature update is skipped.
                        current?.UpdateExternalTemperature();
                    }
                    catch (Exception ex)
                    {
                        errors.Add(ex);
                    }
                }
            }

            // Disconnected devices are dropped after the device loop and before the bootloaders
            // are visited.
            devicesProvider.RemoveDisconnectedDevices();

            foreach (var bootloaderDevice in devicesProvider.EnumerateBootloaders())
            {
                try
                {
                    // The guard is disposed after each bootloader, even when Accept throws; a
                    // guard with a null Bootloader is skipped.
                    using (var deviceGuard = devicesProvider.OpenBootloaderDevice(bootloaderDevice))
                    {
                        if (deviceGuard.Bootloader != null)
                        {
                            deviceGuard.Bootloader.Accept(visitor);
                        }
                    }
                }
                catch (Exception ex)
                {
                    errors.Add(ex);
                }
            }

           // With no failures the method returns normally; for example, two failing devices give
           // one AggregateException with two inner exceptions.
           if (errors.Count > 0)
                throw new AggregateException(errors);
        }

		public void SetDevicePreset()
		{
            foreach (var device in devicesProvider.GetDevices())
            {
                // Devices that do not implement IPresetable are skipped without notice.
                if (device is IPresetable)
                {
                    (device as IPresetable).SetDevicePreset();
                }
            }
		}
		
		public void ProcessControlData(DeviceCommunicationData data)
		{
            var currentInfo = data.DeviceInfo;
            // Data for other device types is ignored, and so is a serial with no matching device,
            // because GetDevice then returns null.
            if (currentInfo.DeviceTypeInfo.Equals(LightsabersDeviceDefinition.DistinguishInfo))
            {
                ILightsabersDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
				    device.ProcessControlData(data);
            }
		}

		public void ProcessExternalTemperatureData(DeviceCommunicationData data)
		{
            var currentInfo = data.DeviceInfo;
            if (currentInfo.DeviceTypeInfo.Equals(LightsabersDeviceDefinition.DistinguishInfo))
            {
                ILightsabersDevice device = devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);
                if (device != null)
				    device.ProcessExternalTemperatureData(data);
            }
		}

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
        /// Unlike Accept, nothing is caught here: the first exception stops the loop, though the
        /// open guard is still disposed. Every bootloader with a matching serial is updated, in
        /// enumeration order.
        /// </summary>
        public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
		{
            foreach (var hidDevice in devicesProvider.EnumerateBootloaders())
            {
                using (var deviceGuard = devicesProvider.OpenBootloaderDevice(hidDevice))
                {
                    if (deviceGuard.Bootloader != null)
                    {
                        if (deviceGuard.Bootloader.Serial == data.DeviceInfo.SerialNumber)
                        {
                            HandleFirmwareUpdate(deviceGuard.Bootloader, data, progressDataVisitor);
                        }
                    }
                }
            }
		}
        
        private void HandleFirmwareUpdate(ILightsabersBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
        {
            // Progress and error records carry the bootloader's instance key, not the key of the
            // device in normal mode.
            DeviceCommunicationDataFactory dataFactory = new DeviceCommunicationDataFactory(new DeviceInstance(LightsabersDeviceDefinition.BootloaderDistinguishInfo, bootloader.Serial), ProDevicePathTokenParser.Instance);
            // The bytes of the request are decoded into the firmware file name.
            string fileName = ByteDataDeserializer.ConvertStringFromBytes(data.Data);
            // The returned task is waited on, so this method returns only after the update
            // finishes, and a faulted task throws here.
            bootloader.RunFirmwareUpdate(fileName,
                (p) =>
                {
                    // Each progress percentage becomes one Percents record passed to the visitor.
                    visitor.Visit(dataFactory.CreateData(p, ProDeviceFirmwareUpdateProgressType.Percents));
                },
                (s) =>
                {
                    // Each error string becomes one Error record, so failures reach the host as
                    // data rather than as exceptions.
                    visitor.Visit(dataFactory.CreateData(s, ProDeviceFirmwareUpdateProgressType.Error));
                }
            ).GetAwaiter().GetResult();
        }

        public Task OnDeviceArrival()
        {
            // Enumeration runs synchronously before the task is returned.
            devicesProvider.EnumerateDevices(true);
            return CompletedTask.Empty;
        }
	}
}
