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

	/// <summary>
	/// Barbuda fan and LED controller. It keeps two instance keys on the same serial, one for fan
	/// and temperature data and one for LED data, so each kind is published under its own device
	/// type.
	/// </summary>
	internal sealed class BarbudaDevice : ProFanDevice, IBarbudaDevice
	{
		internal BarbudaDevice(HidSharp.HidDevice hidDevice, IProDevicesProviderBase provider, IProDeviceCommunicationProvider communicator)
			: base(provider, new BarbudaDataProcessor(new ProDeviceHidCommunicationHandler(hidDevice)), communicator)
		{
			this.InstanceKey = new DeviceInstance(BarbudaDeviceDefinition.DistinguishInfo, this.Serial);
			this.LedInstanceKey = new DeviceInstance(BarbudaDeviceDefinition.LedDistinguishInfo, this.Serial);
			this.ledDataFactory = new DeviceCommunicationDataFactory(this.LedInstanceKey, ProDevicePathTokenParser.Instance);
			this.dataFactory = new DeviceCommunicationDataFactory(this.InstanceKey, ProDevicePathTokenParser.Instance);
			// The protocol is read with the fan and temperature type info only, after both keys
			// exist.
			this.ReadProtocol(this.InstanceKey.DeviceTypeInfo);
		}

		#region ProDeviceBase overrides

		/// <summary>
		/// Yields LED colours first, then temperature states, then fan states, then RPM and speed
		/// percent. When the speed mode is ErrorCode, enumeration stops after the fan states.
		/// </summary>
		protected override IEnumerable<DeviceCommunicationData> GetDeviceData(IGroupsService groupsService)
		{
			foreach (ProDeviceLedStripIndexType ledStripType in this.ledStrips.DeviceIndexies)
			{
				ProDeviceLedColorContainer ledState = this.ledStrips.StripsData[ledStripType].LedState;

				yield return this.ledDataFactory.CreateData<byte[]>(this.GetStripColor(ledState), ledStripType, ProDeviceLedColorType.Native);
			}

			ProDeviceTempStateCode[] tempState = this.temperatures.TemperaturesState;

			foreach (ProDeviceTempIndexType tempType in this.temperatures.DeviceIndexies)
			{
				yield return this.dataFactory.CreateData<byte>(BarbudaDevice.ConvertTempStateToCode(tempState[(int)tempType]), tempType);
			}

			ProDeviceFanStateCode[] fanState = this.fans.FansState;

			foreach (ProDeviceFanIndexType fanType in this.fans.DeviceIndexies)
			{
				ProDeviceFanStateCode deviceFanState = fanState[(int)fanType];

				// A fan reported as NoFan has its RPM sensor forced to 0, so no stale reading is
				// kept.
				if (deviceFanState == ProDeviceFanStateCode.NoFan)
				{
					this.fans.SetRpmSensorValue(fanType, 0);
				}

				// Speed percent is reset to 0 for every fan on each pass, whatever its state.
				this.fans.SetSpeedPercentSensorValue(fanType, 0);

				yield return this.dataFactory.CreateData<byte>(BarbudaDevice.ConvertFanStateToCode(deviceFanState), fanType);
			}

			// In ErrorCode mode no RPM or speed percent data is yielded at all.
			if (this.fans.FanDeviceSpeedMode == ProDeviceFanSpeedModeType.ErrorCode)
			{
				yield break;
			}

			foreach (ProDeviceFanIndexType fanType in this.fans.DeviceIndexies)
			{
				// FansState is read again here instead of reusing the earlier array.
				ProDeviceFanStateCode deviceFanState = this.fans.FansState[(int)fanType];

				// Sensor values are sent only for active fans that belong to at least one group.
				if (deviceFanState == ProDeviceFanStateCode.Active && groupsService.DeviceSearch(this.Id, fanType).Any())
				{
					yield return this.dataFactory.CreateData<int>(this.fans.RpmSensors.GetSensor(fanType).Value, fanType, ProDeviceSensorType.Rpm);

					yield return this.dataFactory.CreateData<int>(this.fans.SpeedPercentSensors.GetSensor(fanType).Value, fanType, ProDeviceSensorType.SpeedPercent);
				}
			}
		}

		#endregion

		/// <summary>
		/// The state enum value is sent as its raw byte.
		/// </summary>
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
