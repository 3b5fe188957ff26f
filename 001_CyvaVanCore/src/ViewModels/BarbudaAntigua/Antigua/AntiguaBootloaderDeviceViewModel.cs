/*
 * Presents a device that is running its bootloader. It filters the shared data stream down to this
 * device's messages and records the bootloader version the device reports. It also turns
 * firmware-update progress and error messages into events. UpdateFirmware sends the file path as
 * control data under a token from CreateToken(). The device's replies then come back through
 * ProcessDeviceData, which raises FirmwareProcess for each percentage, FirmwareLoaded at 100, and
 * FirmwareUpdateError for an error token. Version setters go through Set, so bindings are notified
 * only when a value actually changes.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Core.Services;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.Interfaces;
using GalaSoft.MvvmLight;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua
{
	public class AntiguaBootloaderDeviceViewModel : DeviceViewModelBase, IContainsBootloaderVersion, IContainsFirmwareVersion, IBootloaderFirmwareLoad, IFirmwareUpdateable
	{
		#region Private fields

		private readonly IAppCommonServices appCommonServices;

		private string bootloadeVersion = String.Empty;
		private string firmwareVersionAvailable = String.Empty;
		private Subject<String> onSetVersion = new Subject<String>();

		#endregion

		#region Events

		public event EventHandler FirmwareUpdateError;
		public event EventHandler FirmwareLoaded;
		public event EventHandler<int> FirmwareProcess;

		#endregion

		#region Ctor

		/// <summary>
		/// Create instance of bootloader device view model
		/// </summary>
		/// <param name="instance">Device instance</param>
		public AntiguaBootloaderDeviceViewModel(DeviceInstance instance, IAppCommonServices services)
			: base(instance, services)
		{
			appCommonServices = services;
			// Subscribe to device data
			appCommonServices.DataService.Data.Where(this.IsThisDeviceData).Subscribe(this.ProcessDeviceData);

			// Initialize views
			Title = String.Empty;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets Firmware version of device
		/// </summary>
		public string FirmwareVersion
		{
			get
			{
				// Always reports 0.0.0, whatever the device sends. A devices row comparing an
				// available version against this sees any non-blank available version as an
				// update.
				return "0.0.0";
			}
		}

		/// <summary>
		/// Gets Bootloader version of device
		/// </summary>
		public string BootloaderVersion
		{
			get
			{
				return bootloadeVersion;
			}
			set
			{
				// Set raises PropertyChanged only when the new string differs from the stored one.
				Set(ref bootloadeVersion, value);
			}
		}

		public IObservable<string> OnSetVersion => onSetVersion;

		/// <summary>
		///  Gets or sets updated FW type for this device
		/// </summary>
		public string FirmwareVersionAvailable
		{
			get
			{
				return firmwareVersionAvailable;
			}
			set
			{
				Set(ref firmwareVersionAvailable, value);
				// Notifies under the name Self on every assignment, even when Set saw no change.
				// Bindings keyed on that name therefore re-evaluate whenever an available version
				// is written.
				RaisePropertyChanged("Self");
			}
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Update firmware in device
		/// </summary>
		/// <param name="filePath">Path to firmware buffer</param>
		public void UpdateFirmware(String filePath)
		{
			// Returns right after sending. Progress and completion arrive later and asynchronously
			// as device data handled by ProcessDeviceData.
			appCommonServices.DataService.SendControlData(
				new DeviceCommunicationData(
					InstanceKey,
				 ProDevicePathTokenParser.Instance.CreateToken(),
					filePath.ConvertToBytes()));
		}

		#endregion

		#region Private methods

		private void ProcessDeviceData(DeviceCommunicationData data)
		{
			// The same token is parsed twice, first as a sensor type and then as a
			// firmware-progress type. A message matching neither switch changes nothing.
			var sensor = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(data.DevicePathToken);

			switch (sensor)
			{
				case ProDeviceSensorType.BootloaderVersion:
					BootloaderVersion = data.Data.ConvertStringFromBytes();
					break;
			}

			// Check token for Firmware update events
			var eventType = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFirmwareUpdateProgressType>(data.DevicePathToken);

			switch (eventType)
			{
				case ProDeviceFirmwareUpdateProgressType.Percents:
					int firmwareProgress = data.Data.ConvertIntFromBytes();
					OnFirmwareProcess(firmwareProgress);

					// Only exactly 100 counts as finished. A report of 99 raises only
					// FirmwareProcess, while 100 raises FirmwareProcess and then FirmwareLoaded,
					// in that order.
					if (firmwareProgress == 100)
					{
						// Update finished
						OnFirmwareLoaded();
					}
					break;
				case ProDeviceFirmwareUpdateProgressType.Error:
					OnFirmwareUpdateError();
					break;
			}
		}

		/// <summary>
		/// Each of these raisers checks for subscribers first. With no handler attached, the
		/// notification is simply dropped.
		/// </summary>
		private void OnFirmwareUpdateError()
		{
			if (FirmwareUpdateError != null)
			{
				FirmwareUpdateError(this, new EventArgs());
			}
		}

		private void OnFirmwareLoaded()
		{
			if (FirmwareLoaded != null)
			{
				FirmwareLoaded(this, new EventArgs());
			}
		}

		private void OnFirmwareProcess(int process)
		{
			if (FirmwareProcess != null)
			{
				FirmwareProcess(this, process);
			}
		}
		#endregion
	}
}
