/*
 * Models one Barbuda fan controller reached over HID. The constructor gives the base class a
 * BarbudaDataProcessor that wraps the HID handle. It then builds two instance keys that share the
 * device serial, one for fan data and one for LED data, each with its own data factory. Last, it
 * reads the protocol for the main key's type info. Data reads merge LED colour data with the base
 * fan readings.
 */
namespace CyvaVan.Module.ProDevices.Barbuda
{
	using System.Collections.Generic;
	using System.Linq;
	using CyvaVan.Common.DevicesDefinitions.Common;
	using CyvaVan.Common.DevicesDefinitions.ProDevices;
	using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
	using CyvaVan.Common.Shared.DataSerialization.ProDevices;
	using CyvaVan.Common.Shared.DevicesData;
	using CyvaVan.Common.Shared.Settings;
	using CyvaVan.Common.Shared.Settings.CachedSettings;
	using CyvaVan.Module.ProDevices.Common;
	using CyvaVan.Module.ProDevices.Common.FanDevice;

	internal sealed class BarbudaDevice : ProFanDevice, IBarbudaDevice
	{
		internal BarbudaDevice(HidSharp.HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
			: base(provider, new BarbudaDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
		{
			this.InstanceKey = new DeviceInstance(BarbudaDeviceDefinition.DistinguishInfo, this.Serial);
			this.LedInstanceKey = new DeviceInstance(BarbudaDeviceDefinition.LedDistinguishInfo, this.Serial);
			this.ledDataFactory = new DeviceCommunicationDataFactory(this.LedInstanceKey, ProDevicePathTokenParser.Instance);
			this.dataFactory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
			// Reads the protocol only after both keys and both factories are set, using the main
			// key's type info.
			this.ReadProtocol(this.InstanceKey.DeviceTypeInfo);
		}

		#region ProDeviceBase overrides

		/// <summary>
		/// Yields the LED group colours, then the fan controller readings of ProFanDevice.
		/// </summary>
		protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
		{
			// Concat is lazy, so neither source is read until the caller enumerates the result.
			return this.GetLedColorData(groupsService).Concat(this.GetFanDeviceData());
		}

		#endregion

		private static byte ConvertTempStateToCode(ProDeviceTempStateCode value)
		{
			return (byte)value;
		}

		private static byte ConvertFanStateToCode(ProDeviceFanStateCode value)
		{
			return (byte)value;
		}
	}
}
