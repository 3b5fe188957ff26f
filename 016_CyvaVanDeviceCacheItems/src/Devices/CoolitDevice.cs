/*
 * Converts raw Coolit device readings into sensor values and device properties, and converts
 * per-sensor settings back into outgoing communication records. ProcessData parses each incoming
 * record's path token twice, once for the sensor type and once for its address. It then either
 * feeds ProcessSensor or sets FirmwareVersion or DeviceName. In the other direction,
 * ProcessSettingsForSensor picks HandlePump, HandleFan or HandleLed by sensor type, and each
 * builds a single record keyed by the sensor index and a controller type. UpdateTemperatures sends
 * external-temperature records through ProcessExternalTemperatureForSensor for sensors whose
 * settings use an external temperature sensor.
 */
namespace CyvaVan.DeviceCache.Items.Devices
{
	using Common;
	using Common.DevicesDefinitions.Common;
	using Common.DevicesDefinitions.Coolit;
	using Common.Shared.Communication;
	using Common.Shared.DataSerialization;
	using Common.Shared.DataSerialization.Coolit;
	using Common.Shared.DevicesData;
	using Common.Shared.Settings;
	using Common.Shared.Utils;
	using Items.Sensors;
	using Items.Settings;
	using Items.Settings.Fan;
	using Items.Settings.Fan.Enums;
	using Items.Settings.Led;
	using Items.Settings.Pump;
	using CoolitLedSettings = Items.Settings.Led.CoolitLedSettings;
	using CoolitFanMode = Items.Settings.Fan.Enums.CoolitFanMode;
	using System;
	using System.Collections.Generic;
	using System.Linq;

	internal class CoolitDevice : BaseDevice
	{
			#region Constructors

		internal CoolitDevice( String id, ICommunicationProvider communicationProvider ) :
			base( id, communicationProvider )
		{
		}

			#endregion // Constructors

			#region Public methods

		public override void ProcessData( DeviceCommunicationData[] data )
		{
			for ( Int32 i = 0; i < data.Length; i++ )
			{
				DeviceCommunicationData temp = data[ i ];

				// Type and address come from the same token: the type chooses the handling and the
				// address, cast to Int32, becomes the sensor index.
				CoolitSensorType type = CoolitPathTokenParser.Instance.GetEnumValue<CoolitSensorType>( temp.DevicePathToken );
				CoolitSensorAddress address = CoolitPathTokenParser.Instance.GetEnumValue<CoolitSensorAddress>( temp.DevicePathToken );

				// The switch has no default, so records of any other type are dropped without
				// effect.
				switch ( type )
				{
					case CoolitSensorType.FanRpm:
					{
						// Fan and pump RPM arrive as integer bytes and are stored through the
						// Single overload, the same value type as temperatures.
						ProcessSensor<Single>( SensorType.Fan, ( Int32 )address, ByteDataDeserializer.ConvertIntFromBytes( temp.Data ) );
						break;
					}

					case CoolitSensorType.PumpRpm:
					{
						ProcessSensor<Single>( SensorType.Pump, ( Int32 )address, ByteDataDeserializer.ConvertIntFromBytes( temp.Data ) );
						break;
					}

					case CoolitSensorType.Temperature:
					{
						ProcessSensor( SensorType.Temperature, ( Int32 )address, ( Single )ByteDataDeserializer.ConvertDoubleFromBytes( temp.Data ) );
						break;
					}

					case CoolitSensorType.LedColor:
					{
						// Only the first three data bytes are read, as red, green and blue, and
						// are stored as a colour string.
						ProcessSensor( SensorType.Led, ( Int32 )address, RgbColor.ConvertToStringFormat( temp.Data[ 0 ], temp.Data[ 1 ], temp.Data[ 2 ] ) );
						break;
					}

					case CoolitSensorType.FirmwareVersion:
					{
						FirmwareVersion = ByteDataDeserializer.ConvertStringFromBytes( temp.Data );
						break;
					}

					case CoolitSensorType.DeviceName:
					{
						DeviceName = ByteDataDeserializer.ConvertStringFromBytes( temp.Data );
						break;
					}
				}
			}
		}

		internal override void UpdateTemperatures()
		{
			// The sensor values are copied into a list, so the loop runs over the sensors present
			// when it starts.
			IEnumerable<BaseSensor> sensors = Sensors.Select( s => s.Value ).ToList();
			foreach ( var sensor in sensors )
			{
				// The settings factory supplies defaults when none are cached; the cast yields
				// null for settings that are not temperature based, and those sensors are skipped.
				ITemperatureBasedSettings temperatureSettings = GlobalLocator.SettingsCache.GetSensorSettings( sensor, CreateDefaultSensorSettings ) as ITemperatureBasedSettings;

				if ( temperatureSettings == null || !temperatureSettings.HasExternalTemperatureSensor() )
				{
					continue;
				}

				// Normal fan/pump alerts override external temperature updates.
				if ( !sensor.InAlertState )
				{
					SendCommunicationData( ProcessExternalTemperatureForSensor( sensor, temperatureSettings ) );

					// In single-external mode only the first eligible sensor that is not in alert
					// sends data; sensors in alert do not stop the search.
					if ( IsSingleExternalSettings )
					{
						break;
					}
				}
			}
		}

		#endregion // Public methods

			#region Protected Methods

		/// <summary>
		/// Null means this device has no device-level settings type, so ProcessSettingsForDevice
		/// has nothing to emit.
		/// </summary>
		protected override Type InternalGetDeviceSettings()
		{
			return null;
		}

		protected override Type InternalGetSensorSettings( SensorType type )
		{
			switch ( type )
			{
				case SensorType.Pump:
				{
					return typeof( CoolitPumpSettings );
				}

				case SensorType.Fan:
				{
					return typeof( CoolitFanSettings );
				}

				case SensorType.Led:
				{
					return typeof( CoolitLedSettings );
				}
			}

			// Temperature and any other sensor types have no settings type.
			return null;
		}

		protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForDevice( BaseSettings settingPair )
		{
			yield break;
		}

		protected override IEnumerable<DeviceCommunicationData> ProcessSettingsForSensor( SensorSettingPair settings )
		{
			switch ( settings.Sensor.SensorType )
			{
				case SensorType.Pump:
				{
					return HandlePump( settings );
				}

				case SensorType.Fan:
				{
					return HandleFan( settings );
				}

				case SensorType.Led:
				{
					return HandleLed( settings );
				}
			}

			// Unsupported sensor types yield an empty set of records.
			return new DeviceCommunicationData[ 0 ];
		}

		protected internal override DeviceCommunicationData ProcessExternalTemperatureForSensor( BaseSensor sensor, ITemperatureBasedSettings settings )
		{
			switch ( sensor.SensorType )
			{
				case SensorType.Fan:
				{
					// Fan external temperatures go to the fan slot, while LED ones go to the LED
					// slot.
					var token = CoolitPathTokenParser.Instance.CreateToken( new Enum[] { ExternalTemperatureSetting.Fan } );
					return GetExternalTemperatureCommunicationData( sensor, settings, token );
				}

				case SensorType.Led:
				{
					var token = CoolitPathTokenParser.Instance.CreateToken( new Enum[] { ExternalTemperatureSetting.Led } );
					return GetExternalTemperatureCommunicationData( sensor, settings, token );
				}

				default:
				{
					// Only Fan and Led sensors are handled here; any other sensor type throws.
					throw new NotImplementedException( "CoolitDevice ProcessExternalTemperatureForSensor" );
				}
			}
		}

			#endregion // Protected Methods

			#region Private methods

		private IEnumerable<DeviceCommunicationData> HandleLed( SensorSettingPair setting )
		{
			CoolitLedSettings settings = setting.Settings as CoolitLedSettings;

			// The code expects four colours and three temperatures; entries beyond those counts
			// are ignored.
			List<RgbColor> colors = settings.Colors.Select( c => RgbColor.ConvertFromStringFormat( c ) ).ToList();
			List<Byte> temperatures = settings.Temperatures.Select( t => MathUtil.RoundToByte( t ) ).ToList();

			// Short lists are padded, e.g. two colours get two default colours appended, so
			// indexing below cannot go out of range.
			while ( colors.Count < 4 )
			{
				colors.Add( default( RgbColor ) );
			}

			while ( temperatures.Count < 3 )
			{
				temperatures.Add( 0 );
			}

			// Payload layout: the mode byte, four RGB triples, then three temperature bytes, 16
			// bytes in all before the leading zero.
			Byte[] data =
			{
				( Byte )settings.Mode,
				colors[ 0 ].Red, colors[ 0 ].Green, colors[ 0 ].Blue,
				colors[ 1 ].Red, colors[ 1 ].Green, colors[ 1 ].Blue,
				colors[ 2 ].Red, colors[ 2 ].Green, colors[ 2 ].Blue,
				colors[ 3 ].Red, colors[ 3 ].Green, colors[ 3 ].Blue,
				MathUtil.RoundToByte( temperatures[ 0 ] ),
				MathUtil.RoundToByte( temperatures[ 1 ] ),
				MathUtil.RoundToByte( temperatures[ 2 ] ),
			};

			Byte alwaysZero = 0;
			IEnumerable<Byte> concatTemp = new Byte[] { alwaysZero }.Concat( data );
			// The record targets the sensor's address with the LedMode controller, and its data is
			// 17 bytes including the leading zero.
			yield return new DeviceCommunicationData( GetDeviceInstance(), CoolitPathTokenParser.Instance.CreateToken( new[] { ( Enum )( CoolitSensorAddress )setting.Sensor.Index, CoolitControllerType.LedMode } ), concatTemp.ToArray() );
		}

		private IEnumerable<DeviceCommunicationData> HandlePump( SensorSettingPair setting )
		{
			CoolitPumpSettings settings = setting.Settings as CoolitPumpSettings;

			CoolitPumpMode mode = settings.Mode;


			Byte alwaysZero = 0;

			// Pumps reuse the FanMode controller type; the payload is a zero byte followed by the
			// serialized pump mode.
			DeviceCommunicationData con = new DeviceCommunicationData( GetDeviceInstance(), CoolitPathTokenParser.Instance.CreateToken( new[] { ( Enum )( CoolitSensorAddress )setting.Sensor.Index, CoolitControllerType.FanMode } ),
				 new Byte[] { alwaysZero }.Concat( ByteDataSerializer.ConvertToBytes( mode ) ).ToArray() );
			yield return con;
		}

		private IEnumerable<DeviceCommunicationData> HandleFan( SensorSettingPair setting )
		{
			CoolitFanSettings settings = setting.Settings as CoolitFanSettings;

			CoolitFanMode mode = settings.Mode;

			Byte alwaysZero = 0;
			// This zero-plus-mode payload is sent unchanged for any mode that none of the branches
			// below matches.
			IEnumerable<Byte> data = new Byte[] { alwaysZero }.Concat( ByteDataSerializer.ConvertToBytes( mode ) );

			CoolitControllerType type = CoolitControllerType.FanMode;

			if ( mode == CoolitFanMode.Custom )
			{
				// Each curve temperature is rounded into one byte, and each RPM becomes two bytes
				// from an Int16. For example, three points append 3 + 6 bytes after the mode.
				Byte[] temperatures = settings.PointsTemperatures.Select( p => ( Byte )MathUtil.Round( p ) ).ToArray();
				Byte[] rps = settings.PointsRpms.SelectMany( p => BitConverter.GetBytes( ( Int16 )p ) ).ToArray();

				data = data.Concat( temperatures ).Concat( rps ).ToArray();
			}
			else if ( mode == CoolitFanMode.FixedPwm )
			{
				type = CoolitControllerType.FanPWM;
				// Fixed PWM replaces the whole payload with a single percent byte, with no leading
				// zero and no mode.
				data = new Byte[] { ( Byte )settings.Percents };
			}
			else if ( mode == CoolitFanMode.FixedRpm )
			{
				type = CoolitControllerType.FanRPM;
				// Fixed RPM sends only the serialized RPM value under the FanRPM controller.
				data = ByteDataSerializer.ConvertToBytes( settings.Rpm );
			}
			else if ( mode == CoolitFanMode.FanModeMax )
			{
				type = CoolitControllerType.FanPWM;
				// Max mode is sent as a fixed PWM of 100 percent.
				data = new Byte[] { 100 };
			}

			DeviceCommunicationData con = new DeviceCommunicationData( GetDeviceInstance(), CoolitPathTokenParser.Instance.CreateToken( new[] { ( Enum )( CoolitSensorAddress )setting.Sensor.Index, type } ),
				 data.ToArray() );

			yield return con;
		}

			#endregion // Private methods
	}
}
