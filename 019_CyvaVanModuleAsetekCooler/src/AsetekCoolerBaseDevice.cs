/*
 * Drives an Asetek cooler over an SiUSBXp USB link and reports it as a device component. Setters
 * and profile methods build command packets and send them through WriteAndReadWithRestart. Update
 * polls readings into a cached list, and Accept hands that list to a sensor visitor together with
 * a computed LED color. Runtime lighting and fan-type values are only stored locally until every
 * one of them has been set. After that, each Update calls the subclass's ReadValues for fan, pump,
 * temperature and firmware data. The LUID read and write loops retry, and the stored Luid also
 * feeds the DeviceInstance identity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Module.AsetekCooler.AsetekAPI;
using SiUSBXpWrapper;
using SIUSBXpWrapper;

namespace CyvaVan.Module.AsetekCooler
{
	internal abstract class AsetekCoolerBaseDevice : SI_DeviceNative, IDeviceComponent
	{
		protected enum RuntimeSetting
		{
			MainColor,
			FadeToColor,
			HighTemperatureWarningColor,
			HighTemperatureWarningTemperature,
			FadeThrobInt,
			ThrobSeq,
			LightEnable,
			FadeEnable,
			ThrobEnable,
			HighTempEnable,
			FanType
		}

		protected readonly ILog logger;

		private ElmetecThreadDevicesGuardLock guard;

		protected CyvaVan.Common.Shared.DataSerialization.AsetekCooler.AsetekCoolerPathTokenParser tokenParser = CyvaVan.Common.Shared.DataSerialization.AsetekCooler.AsetekCoolerPathTokenParser.Instance;

		/// <summary>
		/// Reused for every read; PrepareReadBuffer restores it to 32 zeroed bytes before each use.
		/// </summary>
		protected byte[] readBuffer = new byte[32];

		/// <summary>
		/// One flag per RuntimeSetting value, indexed by its position; each setter raises its own
		/// flag, and nothing in this class clears them.
		/// </summary>
		protected bool[] runtimeSettingsFlags;

		protected AsetekRuntimeSettings runtimeSettings = new AsetekRuntimeSettings();

		protected AsetekCoolerFanMode coolerFanMode;

		/// <summary>
		/// Holds the last result of InternalUpdate; Update replaces the whole list, and Accept
		/// copies it rather than adding to it.
		/// </summary>
		protected List<DeviceCommunicationData> sensors = new List<DeviceCommunicationData>();

		public ushort Luid { get; set; }

		/// <summary>
		/// Built anew on each access, so a changed Luid changes the identity: Luid 12 gives the key
		/// "12;" followed by the serial.
		/// </summary>
		public DeviceInstance DeviceInstance => new DeviceInstance(Pid, Vid, $"{Luid};{Serial}");

		protected override bool CheckQueue => true;

		public AsetekCoolerBaseDevice(string name, string vid, string pid, string serial, int index)
			: base(name, vid, pid, serial, index)
		{
			// Sized from the enum (11 entries), so the literal indices used by the setters line up
			// with the enum order.
			runtimeSettingsFlags = new bool[Enum.GetValues(typeof(RuntimeSetting)).Length];
			logger = this.CreateLogger();
		}

		public void Update()
		{
			sensors = InternalUpdate();
		}

		public Task Accept(ISensorVisitor visitor)
		{
			// A copy, so the LED entry added below never ends up in the cached sensors list.
			List<DeviceCommunicationData> list = new List<DeviceCommunicationData>();
			list.AddRange(sensors);
			VisitLedColor(list);
			visitor.Visit(list.ToArray());
			return CompletedTask.Empty;
		}

		public void SetFanSpeed(byte fanSpeedPercent)
		{
			// Two equal fan points at temperature points 0 and 100 make a flat curve: 60 sends
			// temps {0,100} and fans {60,60}.
			byte[] fanSetPoints = new byte[2] { fanSpeedPercent, fanSpeedPercent };
			SetUserProfile(new byte[2] { 0, 100 }, fanSetPoints);
		}

		public void SetFanMode(AsetekCoolerFanMode mode, byte[] tempSetpoints = null, byte[] fanSetpoints = null, int fixedRpm = 0)
		{
			coolerFanMode = mode;
			// Custom with both arrays sends them as given; Custom missing either array falls to
			// the switch and returns without sending anything.
			if (mode == AsetekCoolerFanMode.Custom && tempSetpoints != null && fanSetpoints != null)
			{
				SetUserProfile(tempSetpoints, fanSetpoints);
				return;
			}
			// Modes not listed in the switch keep these Default points.
			CoolerFanProfile.SetPoints setPoints = AsetekCoolerPoints.Default;
			switch (mode)
			{
				case AsetekCoolerFanMode.Quiet:
					setPoints = AsetekCoolerPoints.Quiet;
					break;
				case AsetekCoolerFanMode.Balanced:
					setPoints = AsetekCoolerPoints.Balanced;
					break;
				case AsetekCoolerFanMode.Performance:
					setPoints = AsetekCoolerPoints.Performance;
					break;
				case AsetekCoolerFanMode.Fixed:
					// The cast keeps only the low 8 bits, so 300 would be sent as 44.
					SetFanSpeed((byte)fixedRpm);
					return;
				case AsetekCoolerFanMode.Custom:
					return;
				case AsetekCoolerFanMode.Max:
					setPoints = AsetekCoolerPoints.Max;
					break;
			}
			// Fan points are ints in the profile and are narrowed to bytes for the packet.
			SetUserProfile(setPoints.Temp, setPoints.Fan.Select((int p) => (byte)p).ToArray());
		}

		public void SetPumpSpeed(byte pumpSpeedPercent)
		{
			AsetekPumpSpeed asetekPumpSpeed = new AsetekPumpSpeed
			{
				PumpSpeed = pumpSpeedPercent
			};
			// Only USB read errors are logged and swallowed here; any other exception reaches the
			// caller.
			try
			{
				WriteAndReadWithRestart(asetekPumpSpeed.ToByteArray(), (byte[] data) => new AsetekV1RuntimeReadings(data));
			}
			catch (USBDeviceReadException ex)
			{
				logger.Debug("Read error: {0}", ex.ErrorCode);
			}
		}

		public void SetPumpMode(AsetekCoolerPumpMode mode)
		{
			// Quiet sends 40 percent and Performance 66; any other mode sends nothing.
			switch (mode)
			{
				case AsetekCoolerPumpMode.Quiet:
					SetPumpSpeed(40);
					break;
				case AsetekCoolerPumpMode.Performance:
					SetPumpSpeed(66);
					break;
			}
		}

		public void SetUserProfile(byte[] temperatureSetPoints, byte[] fanSetPoints)
		{
			AsetekCCVIUserProfile asetekCCVIUserProfile = new AsetekCCVIUserProfile();
			// Copies exactly the caller's lengths, so shorter arrays leave the remaining profile
			// entries as the profile object was constructed.
			Array.Copy(temperatureSetPoints, asetekCCVIUserProfile.SPTemp, temperatureSetPoints.Length);
			Array.Copy(fanSetPoints, asetekCCVIUserProfile.SPFan, fanSetPoints.Length);
			try
			{
				WriteAndReadWithRestart(asetekCCVIUserProfile.ToByteArray(), (byte[] data) => new AsetekV1RuntimeReadings(data));
			}
			catch (USBDeviceReadException ex)
			{
				logger.Debug("Read error: {0}", ex.ErrorCode);
			}
		}

		public bool IsLuidValid()
		{
			// Zero is also what the LUID loops store after a failed exchange.
			return !(Luid == 0) && Luid != ushort.MaxValue;
		}

		public bool WriteLUID(ushort luid)
		{
			AsetekLUID asetekLUID = new AsetekLUID
			{
				RW = 1,
				LUID = luid
			};
			byte[] byteArray = asetekLUID.ToByteArray();
			// The write is confirmed only when a Luid-type reply echoes the requested value; any
			// exception clears Luid and tries again.
			int attemptsLeft = 30;
			// Post-decrement: after a success on the last pass attemptsLeft is 0, so the result is false
			// even though the write was confirmed.
			while (attemptsLeft-- > 0)
			{
				try
				{
					AsetekV1RuntimeReadings asetekV1RuntimeReadings = WriteAndReadWithRestart(byteArray, (byte[] data) => new AsetekV1RuntimeReadings(data));
					if (asetekV1RuntimeReadings.Type == TxCommand.Luid && asetekV1RuntimeReadings.Luid == luid)
					{
						UpdateLuid(asetekV1RuntimeReadings);
						break;
					}
				}
				catch
				{
					Luid = 0;
				}
			}
			return attemptsLeft > 0;
		}

		public bool ReadLUID(int retry = 10)
		{
			AsetekLUID asetekLUID = new AsetekLUID
			{
				RW = 0,
				LUID = 0
			};
			byte[] byteArray = asetekLUID.ToByteArray();
			while (retry-- > 0)
			{
				try
				{
					AsetekV1RuntimeReadings values = WriteAndReadWithRestart(byteArray, (byte[] data) => new AsetekV1RuntimeReadings(data));
					UpdateLuid(values);
				}
				catch (USBDeviceReadException)
				{
					Luid = 0;
					return false;
				}
				catch (Exception)
				{
					Luid = 0;
					continue;
				}
				// Any reply that parses ends the loop, even one whose type is not Luid, which
				// leaves Luid unchanged.
				break;
			}
			// Success on the first pass leaves retry at 9, so the result is true.
			return retry > 0;
		}

		public void SetMainRuntimeColor(byte r, byte g, byte b)
		{
			runtimeSettings.RedLedIntensity = r;
			runtimeSettings.GreenLedIntensity = g;
			runtimeSettings.BlueLedIntensity = b;
			// The literal index matches RuntimeSetting.MainColor; each setter below uses the index
			// of its own enum member in the same way.
			runtimeSettingsFlags[0] = true;
		}

		public void SetFadeToColor(byte r, byte g, byte b)
		{
			runtimeSettings.FadeR = r;
			runtimeSettings.FadeG = g;
			runtimeSettings.FadeB = b;
			runtimeSettingsFlags[1] = true;
		}

		public void SetHighTemperatureWarningColor(byte r, byte g, byte b)
		{
			runtimeSettings.HighR = r;
			runtimeSettings.HighG = g;
			runtimeSettings.HighB = b;
			runtimeSettingsFlags[2] = true;
		}

		public void SetHighTemperatureWarningTemperature(byte temperature)
		{
			runtimeSettings.HighTemp = temperature;
			runtimeSettingsFlags[3] = true;
		}

		public void SetFadeThrobInt(byte value)
		{
			runtimeSettings.FadeThrobInt = value;
			runtimeSettingsFlags[4] = true;
		}

		public void SetThrobSeq(byte value)
		{
			runtimeSettings.ThrobSeq = value;
			runtimeSettingsFlags[5] = true;
		}

		public void SetLightEnable(bool value)
		{
			runtimeSettings.IsLightEnable = (byte)(value ? 1u : 0u);
			runtimeSettingsFlags[6] = true;
		}

		public void SetFadeEnable(bool value)
		{
			runtimeSettings.IsFadeEnable = (byte)(value ? 1u : 0u);
			runtimeSettingsFlags[7] = true;
		}

		public void SetThrobEnable(bool value)
		{
			runtimeSettings.IsThrobEnable = (byte)(value ? 1u : 0u);
			runtimeSettingsFlags[8] = true;
		}

		public void SetHighTempEnable(bool value)
		{
			runtimeSettings.IsHighTempEnable = (byte)(value ? 1u : 0u);
			runtimeSettingsFlags[9] = true;
		}

		public void SetFanType(AsetekCoolerFanControlType value)
		{
			runtimeSettings.FanType = (byte)value;
			runtimeSettingsFlags[10] = true;
		}

		/// <summary>
		/// InternalUpdate treats a null result as no reading and then reports only the name entry.
		/// </summary>
		protected abstract AsetekV1RuntimeReadings ReadValues();

		protected override void AquireGuard()
		{
			// Kept in the field so ReleaseGuard can dispose this same instance.
			guard = new ElmetecThreadDevicesGuardLock();
		}

		protected override void ReleaseGuard()
		{
			// The field is cleared before the lock is released: a thread waiting for it stores its own lock
			// there as soon as it gets it, and clearing after would drop that lock unreleased.
			var held = guard;
			guard = null;
			held?.Dispose();
		}

		protected virtual List<DeviceCommunicationData> InternalUpdate()
		{
			List<DeviceCommunicationData> list = new List<DeviceCommunicationData>();
			list.Add(new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(AsetekCoolerSensorType.DeviceName), ByteDataSerializer.ConvertToBytes(base.Name)));
			// Readings are requested only after every runtime setter has run at least once, so the
			// settings packet sent by the subclass carries a value for each field; until then only
			// the device name is reported.
			if (runtimeSettingsFlags.All((bool flag) => flag))
			{
				AsetekV1RuntimeReadings asetekV1RuntimeReadings = ReadValues();
				if (asetekV1RuntimeReadings != null)
				{
					list.Add(ParseValue(asetekV1RuntimeReadings, AsetekCoolerSensorType.FanRpm));
					list.Add(ParseValue(asetekV1RuntimeReadings, AsetekCoolerSensorType.PumpRpm));
					list.Add(ParseValue(asetekV1RuntimeReadings, AsetekCoolerSensorType.Temperature));
					list.Add(ParseValue(asetekV1RuntimeReadings, AsetekCoolerSensorType.FirmwareVersion));
				}
			}
			return list;
		}

		protected virtual void VisitLedColor(List<DeviceCommunicationData> data)
		{
			IGroupsService groupsService = GroupsServiceProvider.Instance.GroupsService;
			DeviceCommunicationDataFactory deviceCommunicationDataFactory = new DeviceCommunicationDataFactory(DeviceInstance, (BaseDevicePathTokenParser)AsetekCoolerPathTokenParser.Instance);
			if (runtimeSettings.IsLightEnable == 0)
			{
				// With lights off the reported color is empty, whatever intensities are stored.
				data.Add(deviceCommunicationDataFactory.CreateData(RgbColor.Empty.ToByteArray(), AsetekCoolerSensorType.LedColor));
				return;
			}
			RgbColor rgbColor = new RgbColor(runtimeSettings.RedLedIntensity, runtimeSettings.GreenLedIntensity, runtimeSettings.BlueLedIntensity);
			// The warning color needs both a groups service and the high-temperature switch;
			// otherwise the main color stands.
			if (groupsService != null && runtimeSettings.IsHighTempEnable != 0)
			{
				SensorInstance sensor = new SensorInstance
				{
					ParentDevice = DeviceInstance,
					OriginalName = "Temp"
				};
				// With HighTemp 60, a group temperature of 61.2 switches to the warning color,
				// while 59.9 keeps the main color.
				if (groupsService.GetGroupTemperature(sensor) >= (double)runtimeSettings.HighTemp)
				{
					rgbColor = new RgbColor(runtimeSettings.HighR, runtimeSettings.HighG, runtimeSettings.HighB);
				}
			}
			data.Add(deviceCommunicationDataFactory.CreateData(rgbColor.ToByteArray(), AsetekCoolerSensorType.LedColor));
		}

		protected override byte[] PrepareReadBuffer()
		{
			if (readBuffer == null)
			{
				readBuffer = new byte[32];
			}
			if (readBuffer.Length != 32)
			{
				Array.Resize(ref readBuffer, 32);
			}
			// Zeroing clears whatever bytes the previous read left in the shared buffer.
			for (int i = 0; i < 32; i++)
			{
				readBuffer[i] = 0;
			}
			return readBuffer;
		}

		protected virtual DeviceCommunicationData ParseValue(AsetekV1RuntimeReadings source, AsetekCoolerSensorType sensorType)
		{
			byte[] array = null;
			switch (sensorType)
			{
				case AsetekCoolerSensorType.Temperature:
					// Integer part plus tenths: Temp1 32 and DecTemp1 5 give 32.5f, sent as the
					// float's four bytes.
					array = BitConverter.GetBytes((float)(int)source.Temp1 + (float)(int)source.DecTemp1 * 0.1f);
					break;
				case AsetekCoolerSensorType.FanRpm:
					array = BitConverter.GetBytes(source.Fan1Rpm);
					break;
				case AsetekCoolerSensorType.PumpRpm:
					array = BitConverter.GetBytes(source.PumpRpm);
					break;
				case AsetekCoolerSensorType.FirmwareVersion:
					// Fwid bytes {1,2,3} become the string "1.2.3".
					array = ByteDataSerializer.ConvertToBytes(string.Join(".", source.Fwid.Select((byte b) => b.ToString())));
					break;
				default:
					// Only these four types are handled; the LED color entry is built in
					// VisitLedColor instead.
					throw new InvalidOperationException();
			}
			return new DeviceCommunicationData(DeviceInstance, tokenParser.CreateToken(sensorType), array);
		}

		private void UpdateLuid(AsetekV1RuntimeReadings values)
		{
			// Replies of any other type leave Luid as it was.
			switch (values.Type)
			{
				case TxCommand.Luid:
					Luid = values.Luid;
					break;
			}
		}
	}
}
