/*
 * Front end for all Barbuda controllers, backed by a BarbudaDevicesProvider fed by
 * BarbudaDeviceFactory. A sensor pass visits each connected device, drops disconnected ones, then
 * visits any device sitting in bootloader mode. Control and external temperature data are filtered
 * by type info and routed to one device by serial. Presets, full fan speed and LED colour go to
 * every device. Firmware requests are matched to the bootloader with the same serial.
 */
namespace CyvaVan.Module.ProDevices.Barbuda
{
	using System;
	using System.Collections.Generic;
	using System.Reactive.Linq;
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

	internal class BarbudaDeviceComponent : IDeviceComponent, IPresetable, IDeviceArrivalComponent
	{
		private readonly BarbudaDevicesProvider devicesProvider;

		public BarbudaDeviceComponent(IProDeviceCommunicationProvider communicator, IInitialDevicesSettingsMonitor initialDeviceMonitor)
		{
			this.devicesProvider = new BarbudaDevicesProvider(new BarbudaDeviceFactory(communicator), initialDeviceMonitor);
		}

		#region IDeviceComponent

		/// <summary>
		/// A failure on one device or bootloader is collected and the loop goes on, so one broken
		/// controller does not stop the others. All failures come out together at the end.
		/// </summary>
		public async Task Accept(ISensorVisitor visitor)
		{
			List<Exception> exceptions = new List<Exception>();

			foreach (var device in this.devicesProvider.GetDevices())
			{
				try
				{
					await device.Accept(visitor, GroupsServiceProvider.Instance.GroupsService);

					// Skipped for a device whose Accept threw, since control jumps to the catch
					// first.
					device.UpdateExternalTemperature();
				}
				catch (Exception exception)
				{
					exceptions.Add(exception);
				}
			}

			this.devicesProvider.RemoveDisconnectedDevices();

			foreach (HidSharp.HidDevice bootloaderDevice in this.devicesProvider.EnumerateBootloaders())
			{
				try
				{
					using (var bootloaderGuard = this.devicesProvider.OpenBootloaderDevice(bootloaderDevice))
					{
						// A null Bootloader means opening gave none; that entry is passed over
						// without an error.
						if (bootloaderGuard.Bootloader != null)
						{
							bootloaderGuard.Bootloader.Accept(visitor);
						}
					}
				}
				catch (Exception exception)
				{
					exceptions.Add(exception);
				}
			}

			// For example, two failing devices give one AggregateException with two inner
			// exceptions; with no failures the method returns normally.
			if (exceptions.Count > 0)
			{
				throw new AggregateException(exceptions);
			}
		}

		/// <summary>
		/// Devices that are not IPresetable are skipped by the null-conditional call.
		/// </summary>
		public void SetDevicePreset()
		{
			foreach (var device in this.devicesProvider.GetDevices())
			{
				(device as IPresetable)?.SetDevicePreset();
			}
		}

		public void ProcessControlData(DeviceCommunicationData data)
		{
			// Both the fan and LED type infos are accepted, because one device carries both keys
			// under the same serial.
			if (data.DeviceInfo.DeviceTypeInfo.Equals(BarbudaDeviceDefinition.DistinguishInfo) ||
				data.DeviceInfo.DeviceTypeInfo.Equals(BarbudaDeviceDefinition.LedDistinguishInfo))
			{
				IBarbudaDevice device = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);

				// An unknown serial yields null, and the data is dropped.
				device?.ProcessControlData(data);
			}
		}

		public void ProcessExternalTemperatureData(DeviceCommunicationData data)
		{
			if (data.DeviceInfo.DeviceTypeInfo.Equals(BarbudaDeviceDefinition.DistinguishInfo) ||
				data.DeviceInfo.DeviceTypeInfo.Equals(BarbudaDeviceDefinition.LedDistinguishInfo))
			{
				IBarbudaDevice device = this.devicesProvider.GetDevice(data.DeviceInfo.SerialNumber);

				device?.ProcessExternalTemperatureData(data);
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

		/// <summary>
		/// Unlike Accept, exceptions here are not caught. A request whose serial matches no
		/// bootloader does nothing.
		/// </summary>
		public void UpdateFirmware(DeviceCommunicationData data, ISensorVisitor progressDataVisitor)
		{
			foreach (var bootloaderDevice in this.devicesProvider.EnumerateBootloaders())
			{
				using (var bootloaderGuard = this.devicesProvider.OpenBootloaderDevice(bootloaderDevice))
				{
					if (bootloaderGuard.Bootloader != null)
					{
						if (bootloaderGuard.Bootloader.Serial == data.DeviceInfo.SerialNumber)
						{
							this.HandleFirmwareUpdate(bootloaderGuard.Bootloader, data, progressDataVisitor);
						}
					}
				}
			}
		}

		private void HandleFirmwareUpdate(IBarbudaBootloader bootloader, DeviceCommunicationData data, ISensorVisitor visitor)
		{
			// Progress reports are keyed to the bootloader's own type info and serial.
			var factory = new DeviceCommunicationDataFactory(new DeviceInstance(BarbudaDeviceDefinition.BootloaderDistinguishInfo, bootloader.Serial), ProDevicePathTokenParser.Instance);
			// The request payload carries the firmware file path as bytes.
			var firmwarePath = ByteDataDeserializer.ConvertStringFromBytes(data.Data);

			// GetAwaiter().GetResult() blocks the caller until the update task ends. At 100
			// percent, the bootloader's device path is passed to IgnoreWithTimeout on the
			// provider.
			bootloader.RunFirmwareUpdate(
				firmwarePath, 
				_progress =>
				{
					visitor.Visit(factory.CreateData(_progress, ProDeviceFirmwareUpdateProgressType.Percents));
					if (_progress == 100)
					{
						this.devicesProvider.IgnoreWithTimeout(bootloader.DevicePath);
					}
				},
				_progress => visitor.Visit(factory.CreateData(_progress, ProDeviceFirmwareUpdateProgressType.Error))).GetAwaiter().GetResult();
		}

		/// <summary>
		/// Enumeration runs synchronously here, so the returned task is already complete.
		/// </summary>
		public Task OnDeviceArrival()
		{
			this.devicesProvider.EnumerateDevices(true);

			return CompletedTask.Empty;
		}

		#endregion
	}
}
