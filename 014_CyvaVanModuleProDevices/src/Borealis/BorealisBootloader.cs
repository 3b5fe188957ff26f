/*
 * Represents a Borealis controller in bootloader mode. Its key pairs the bootloader type info with
 * the serial. Data reads report only the bootloader version. Firmware updates run through the
 * Antigua update process over the inherited HID channel.
 */
namespace CyvaVan.Module.ProDevices.Borealis
{
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	using CyvaVan.Common.DevicesDefinitions.Common;
	using CyvaVan.Common.DevicesDefinitions.ProDevices;
	using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
	using CyvaVan.Common.Shared.DataSerialization.ProDevices;
	using CyvaVan.Common.Shared.DevicesData;
	using CyvaVan.Module.ProDevices.Common;

	using FirmwareUpdateLib.Antigua;

	using HidSharp;

	internal class BorealisBootloader : ProDeviceBootloader, IBorealisBootloader
	{
		private readonly DeviceInstance instanceKey;

		internal BorealisBootloader(HidDevice device, IProDevicesProviderBase provider)
			: base(device, provider)
		{
			this.instanceKey = new DeviceInstance(BorealisDeviceDefinition.BootloaderDistinguishInfo, this.Serial);
		}

		#region IProBootloader

		public override DeviceInstance InstanceKey
		{
			get
			{
				return this.instanceKey;
			}
		}

		public override async Task RunFirmwareUpdate(string fileName, Action<int> onProgressChanged, Action<string> onError)
		{
			var updateProcess = new AntiguaFirmwareUpdateProcess(this.hidCommunication, fileName);

			// Each progress event goes both to the caller's callback and to the base class's
			// percent handler.
			updateProcess.ProgressChanged += (o, e) =>
			{
				onProgressChanged.Invoke(e.Percents);
				this.OnPercentsChanged(e.Percents);
			};

			// Only the two caught exception types become error callbacks, each passing its error
			// code as text. Any other exception propagates to the caller.
			try
			{
				updateProcess.UpdateFirmware();
			}
			catch (FirmwareUpdateLib.Barbuda.FirmwareUpdateException exception)
			{
				onError.Invoke(exception.Error.ToString());
			}
			catch (AntiguaUpdateException exception)
			{
				onError.Invoke(exception.ExceptionType.ToString());
			}
		}

		protected override IEnumerable<DeviceCommunicationData> GetDeviceData()
		{
			// Yields one item, the bootloader version, built by a new factory on each read.
			DeviceCommunicationDataFactory factory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);

			yield return factory.CreateData<string>(this.BootloaderVersion, ProDeviceSensorType.BootloaderVersion);
		}

		#endregion
	}
}
