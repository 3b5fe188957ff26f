/*
 * Adapts the generic pro-device base to a fan controller, in two directions. Incoming records are
 * decoded by sensor kind into fan, temperature and voltage readings, firmware strings, a protocol
 * capability and connection state, and "unavailable" state arrays remove matching sensors from the
 * cache. Outgoing, device settings become one fan-detection record per fan slot, and per-sensor
 * fan settings become a speed, power or temperature-curve record addressed by the sensor's index.
 * Settings types are resolved through the base class first, and this class only adds fan-specific
 * types as fallbacks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Sensors.Extensions;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Device;
using CyvaVan.DeviceCache.Items.Settings.Device.Enums;
using CyvaVan.DeviceCache.Items.Settings.Fan;
using CyvaVan.DeviceCache.Items.Settings.Fan.Enums;
using CyvaVan.Module.ProDevices.Common.FanDevice;

namespace CyvaVan.DeviceCache.Items.Devices
{
	public abstract class BaseProFanDevice : BaseProDevice
	{
		protected BaseProFanDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
		{
		}

		protected override Type InternalGetDeviceSettings()
		{
			return typeof(ProFanDeviceSettings);
		}

		/// <summary>
		/// The base mapping wins whenever it returns a type. Only a Fan sensor falls through to
		/// ProDeviceFanSettings, and any other unmapped type yields null.
		/// </summary>
		protected override Type InternalGetSensorSettings(SensorType type)
		{
			var defaultSensorSettings = base.InternalGetSensorSettings(type);

			if (defaultSensorSettings != null)
			{
				return defaultSensorSettings;
			}

			switch (type)
			{
				case SensorType.Fan:
					return typeof(ProDeviceFanSettings);
			}

			return null;
		}


		/// <summary>
		/// Each record's path token is parsed for the sensor kind and, where needed, the channel
		/// index. Records are applied in array order, and kinds not listed in the switch are
		/// ignored.
		/// </summary>
		public override void ProcessData(DeviceCommunicationData[] data)
		{
			foreach (var deviceCommunicationData in data)
			{
				var sensor = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceSensorType>(deviceCommunicationData.DevicePathToken);

				switch (sensor)
				{
					case ProDeviceSensorType.FanSpeed:
						var fanIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceFanIndexType>(deviceCommunicationData.DevicePathToken);
						// Fan speed arrives as an unsigned 16-bit value and is widened to float,
						// which is why the generic argument is given explicitly here.
						ProcessSensor<float>(SensorType.Fan, (int) fanIndex, ByteDataDeserializer.ConvertUInt16FromBytes(deviceCommunicationData.Data));
						break;
					case ProDeviceSensorType.Temperature:
						var tempIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceTempIndexType>(deviceCommunicationData.DevicePathToken);
						ProcessSensor(SensorType.Temperature, (int) tempIndex, (float) ByteDataDeserializer.ConvertDoubleFromBytes(deviceCommunicationData.Data));
						break;
					case ProDeviceSensorType.Voltage:
						var voltageIndex = ProDevicePathTokenParser.Instance.GetEnumValue<ProDeviceVoltageIndexType>(deviceCommunicationData.DevicePathToken);
						// Each voltage channel maps to its own sensor type, so the index is always
						// 0 and rails are told apart by type rather than by index.
						ProcessSensor(voltageIndex.ToSensorType(), 0, (float) ByteDataDeserializer.ConvertDoubleFromBytes(deviceCommunicationData.Data));
						break;
					case ProDeviceSensorType.FirmwareVersion:
						FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes(deviceCommunicationData.Data);
						break;
					case ProDeviceSensorType.BootloaderVersion:
						BootloaderVersion = ByteDataDeserializer.ConvertStringFromBytes(deviceCommunicationData.Data);
						break;
					case ProDeviceSensorType.Protocol:
						// Only the first payload byte is read to determine the protocol.
						Capabilities["protocol"] = GetProtocol(deviceCommunicationData.Data[0]);
						break;
					case ProDeviceSensorType.FansState:
						// Each payload byte is one slot's state, and its position in the array is
						// the slot index matched against sensor Index.
						ProcessDataFansState(Array.ConvertAll(deviceCommunicationData.Data, (value) => (ProDeviceFanStateCode) value));
						break;
					case ProDeviceSensorType.TempState:
						ProcessDataTempState(Array.ConvertAll(deviceCommunicationData.Data, (value) => (ProDeviceTempStateCode) value));
						break;
					case ProDeviceSensorType.ConnectionState:
						// The first payload byte is cast directly to the connection state enum.
						State = (BaseDeviceConnectionState) deviceCommunicationData.Data[0];
						break;
				}
			}
		}


		/// <summary>
		/// For every slot reported unavailable, removes the first fan-type sensor whose Index
		/// equals that position, and slots in any other state leave sensors untouched. For example,
		/// a three-byte payload where only the byte at position 2 is unavailable removes the fan
		/// sensor with Index 2, if one exists.
		/// </summary>
		private void ProcessDataFansState(ProDeviceFanStateCode[] states)
		{
			for (var i = 0; i < states.Length; i++)
			{
				if (states[i] == ProDeviceFanStateCode.FAN_STATE_UNAVAILABLE)
				{
					// FirstOrDefault finishes enumerating Sensors before RemoveSensor runs, so the
					// collection is not changed mid-search. When nothing matches, the default
					// pair's Value is null and nothing is removed.
					var sensorToRemove = Sensors.FirstOrDefault(s => s.Value != null && s.Value.SensorType.IsFan() && s.Value.Index == i).Value;

					if (sensorToRemove != null)
					{
						RemoveSensor(sensorToRemove.Id);
					}
				}
			}
		}

		/// <summary>
		/// Same rule as for fans, but matched against temperature-type sensors.
		/// </summary>
		private void ProcessDataTempState(ProDeviceTempStateCode[] states)
		{
			for (var i = 0; i < states.Length; i++)
			{
				if (states[i] == ProDeviceTempStateCode.TEMP_SENSOR_STATE_UNAVAILABLE)
				{
					var sensorToRemove = Sensors.FirstOrDefault(s => s.Value != null && s.Value.SensorType.IsTemp() && s.Value.Index == i).Value;

					if (sensorToRemove != null)
					{
						RemoveSensor(sensorToRemove.Id);
					}
				}
			}
		}


		/// <summary>
		/// Yields nothing unless the settings are ProFanDeviceSettings with FanTypesSettings set.
		/// Otherwise it yields six records for slots 0 to 5, each carrying that slot's fan type as
		/// a single byte. Being an iterator, it only calls GetDeviceInstance when the sequence is
		/// enumerated.
		/// </summary>
		protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice(BaseSettings settingPair)
		{
			var s = settingPair as ProFanDeviceSettings;

			if (s?.FanTypesSettings != null)
			{
				var instance = GetDeviceInstance();

				yield return new DeviceCommunicationData(instance,
					ProDevicePathTokenParser.Instance.CreateToken(ProDeviceFanIndexType.Index0, ProDeviceControllerType.FanDetectionType), new[] {(byte) s.FanTypesSettings.Fan0});

				yield return new DeviceCommunicationData(instance,
					ProDevicePathTokenParser.Instance.CreateToken(ProDeviceFanIndexType.Index1, ProDeviceControllerType.FanDetectionType), new[] {(byte) s.FanTypesSettings.Fan1});

				yield return new DeviceCommunicationData(instance,
					ProDevicePathTokenParser.Instance.CreateToken(ProDeviceFanIndexType.Index2, ProDeviceControllerType.FanDetectionType), new[] {(byte) s.FanTypesSettings.Fan2});

				yield return new DeviceCommunicationData(instance,
					ProDevicePathTokenParser.Instance.CreateToken(ProDeviceFanIndexType.Index3, ProDeviceControllerType.FanDetectionType), new[] {(byte) s.FanTypesSettings.Fan3});

				yield return new DeviceCommunicationData(instance,
					ProDevicePathTokenParser.Instance.CreateToken(ProDeviceFanIndexType.Index4, ProDeviceControllerType.FanDetectionType), new[] {(byte) s.FanTypesSettings.Fan4});

				yield return new DeviceCommunicationData(instance,
					ProDevicePathTokenParser.Instance.CreateToken(ProDeviceFanIndexType.Index5, ProDeviceControllerType.FanDetectionType), new[] {(byte) s.FanTypesSettings.Fan5});
			}
		}


		/// <summary>
		/// Only Fan and Led sensors produce records, and others get an empty array. For Led,
		/// OnHardwareLed runs as soon as this method is called, while HandleFan's records are only
		/// built when the result is enumerated.
		/// </summary>
		protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor(SensorSettingPair settingPair)
		{
			switch (settingPair.Sensor.SensorType)
			{
				case SensorType.Fan:
					return HandleFan(settingPair);

				case SensorType.Led:
					OnHardwareLed();
					return HandleLed(settingPair);
			}

			return new DeviceCommunicationData[0];
		}

		protected override DeviceInstance GetLedDeviceInstance()
		{
			var instance = GetDeviceInstance();

			// The LED instance copies the device's vid, serial number and index, but appends the
			// literal "led" to the product id.
			return new DeviceInstance(instance.DeviceTypeInfo.Pid + "led", instance.DeviceTypeInfo.Vid, instance.SerialNumber, instance.Index);
		}



		/// <summary>
		/// Produces exactly one record per call. The sensor index is cast through byte to the fan
		/// index type, and the settings are expected to be ProDeviceFanSettings.
		/// </summary>
		private IEnumerable<DeviceCommunicationData> HandleFan(SensorSettingPair settings)
		{
			var instance = GetDeviceInstance();

			var ind = (ProDeviceFanIndexType) ((byte) settings.Sensor.Index);

			var settingsFan = settings.Settings as ProDeviceFanSettings;

			switch (settingsFan.Mode)
			{
				case BarbudaFanMode.FixedRpm: {
					yield return new DeviceCommunicationData(instance,
						ProDevicePathTokenParser.Instance.CreateToken(ind, ProDeviceControllerType.FanSpeed), ByteDataSerializer.ConvertToBytes(settingsFan.Rpm));

					break;
				}
				case BarbudaFanMode.Max: {
					// Max is sent on the same FanPower control as FixedPwm, with the value 100.
					yield return new DeviceCommunicationData(instance,
						ProDevicePathTokenParser.Instance.CreateToken(ind, ProDeviceControllerType.FanPower), ByteDataSerializer.ConvertToBytes(100));

					break;
				}

				case BarbudaFanMode.FixedPwm: {
					yield return new DeviceCommunicationData(instance,
						ProDevicePathTokenParser.Instance.CreateToken(ind, ProDeviceControllerType.FanPower), ByteDataSerializer.ConvertToBytes(settingsFan.Percents));

					break;
				}

				// Every mode not handled above is sent as a temperature-to-speed curve. The preset
				// or custom points and the temperature source travel together under a single
				// PresetFanSpeedTemp token.
				default:

					// The curve is serialized before the temperature source is looked up.
					// Unsupported modes therefore throw from PointsToBarbudaPresetData before any
					// record is yielded.
					var data = ByteDataSerializer.ConvertToBytes(
						PointsToBarbudaPresetData(settingsFan.Mode, settingsFan.PointsTemperatures, settingsFan.PointsRpms)
					);

					// An external source is signalled by using byte.MaxValue as the temperature
					// index. Otherwise the internal sensor index selects the on-device probe.
					var tempSensorData = GlobalLocator.ExternalTemperatureService.GetExternalTemperature(this, settingsFan.ExternalTemperatureSensor);

					yield return new DeviceCommunicationData(instance,
						ProDevicePathTokenParser.Instance.CreateToken(ind,
							tempSensorData.IsExternal ? (ProDeviceTempIndexType) byte.MaxValue : (ProDeviceTempIndexType) tempSensorData.InternalSensorIndex,
							ProDeviceControllerType.PresetFanSpeedTemp), data);

					break;
			}
		}



		/// <summary>
		/// Balanced, Performance, Default and Quiet share six fixed temperature points from 20 to
		/// 40, paired with different speeds. For example, at 33 degrees Balanced gives 1500 and
		/// Quiet gives 1000. Custom passes the caller's lists, and any other mode throws
		/// InvalidEnumArgumentException.
		/// </summary>
		private ProDeviceFanSpeedTempPresetData PointsToBarbudaPresetData(BarbudaFanMode mode, List<int> temps, List<int> rpms)
		{
			switch (mode)
			{
				case BarbudaFanMode.Balanced:
					return new ProDeviceFanSpeedTempPresetData(
						new[] {20, 25, 29, 33, 37, 40},
						new[] {750, 1000, 1250, 1500, 1750, 2000});
				
				case BarbudaFanMode.Performance:
					return new ProDeviceFanSpeedTempPresetData(
						new[] {20, 25, 29, 33, 37, 40},
						new[] {1000, 1250, 1500, 1750, 2000, 2500});
				
				case BarbudaFanMode.Custom:
					// The caller's lists are copied to arrays unchanged, with no check here that
					// their lengths match.
					return new ProDeviceFanSpeedTempPresetData(temps.ToArray(), rpms.ToArray());

				case BarbudaFanMode.Default:
				case BarbudaFanMode.Quiet:
					return new ProDeviceFanSpeedTempPresetData(
						new[] {20, 25, 29, 33, 37, 40},
						new[] {600, 600, 750, 1000, 1250, 1500});

				default:
					throw new InvalidEnumArgumentException("FanMode without point set");
			}
		}
	}
}
