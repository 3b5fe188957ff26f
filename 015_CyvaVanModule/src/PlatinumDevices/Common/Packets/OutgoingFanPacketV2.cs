/*
 * Builds the single protocol V02 frame that writes fan, pump and safety-profile settings. The
 * frame is first filled with 0xFF. The header, each section selected by settings.Type, and the fan
 * curves are then written at fixed offsets, with the curves written after the filling-curve
 * correction from the base class. The last byte carries a CRC8, and the sequence id is taken from
 * the counter when the packet is constructed.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using static CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile;
using System;

using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingFanPacketV2 : OutgoingFanDefaultPackage
	{
		private CoolingLogger logger;

		public OutgoingFanPacketV2(CoolingLogger logger, PlatinumDeviceSequenceCounter sequenceCounter, OutgoingPumpFanSettings settings, SetPoints fillingCurve, bool debug = true)
			: base(sequenceCounter, fillingCurve, debug)
		{
			this.logger = logger;
			frames.Add(PrepareFrame(sequenceCounter.NextId, settings));
		}

		private byte[] PrepareFrame(byte sequenceId, OutgoingPumpFanSettings settings)
		{
			byte[] frame = new byte[Constants.PacketLenght];
			PacketHelper.Fill(frame, byte.MaxValue);
			frame[0] = Constants.XMCPayloadLenght;
			frame[1] = sequenceId;
			frame[2] = settings.CountdownTimer;
			// StoreInEEPROM is encoded as 85, otherwise as 0.
			frame[3] = (byte)(settings.StoreInEEPROM ? 85 : 0);
			frame[4] = byte.MaxValue;
			frame[5] = 5;
			if (settings.Type.BitwiseEquals(OutgoingSettingsType.FanSafetyProfile) && !settings.FanSafetyProfileSettings.IsEmpty)
			{
				int offset = 6;
				// The leading zero flag marks the thresholds as present; this is the same flag the
				// response parsers test.
				frame[offset++] = 0;
				frame[offset++] = settings.FanSafetyProfileSettings.Tdeactivate;
				frame[offset++] = settings.FanSafetyProfileSettings.Tactivate;
				frame[offset++] = settings.FanSafetyProfileSettings.Trampstart;
				frame[offset++] = settings.FanSafetyProfileSettings.Tmax;
			}
			// Fan mode bytes default to 0xFF, so a fan not written below keeps that value at the
			// start of its six-byte block.
			frame[11] = byte.MaxValue;
			frame[17] = byte.MaxValue;
			if (settings.Type.BitwiseEquals(OutgoingSettingsType.Fan))
			{
				// Only fans 0 and 1 have blocks, at offsets 11 and 17.
				foreach (FanOutgoingSettings item in from s in settings.FanSettings
					where (byte)s.Index <= 1
					select s)
				{
					SetFanSettings(frame, item, (item.Index == FanIndexType.Index0) ? 11 : 17);
				}
			}
			frame[23] = byte.MaxValue;
			if (settings.Type.BitwiseEquals(OutgoingSettingsType.Pump))
			{
				frame[23] = (byte)settings.PumpMode;
				// The pump temperature is sent multiplied by 256 and split low byte first into
				// bytes 26 and 27.
				ushort value = (ushort)(Convert.ToDouble(settings.PumpExternalTemperature) * 256.0);
				frame[26] = GetLowerByte(value);
				frame[27] = GetUpperByte(value);
			}
			frame[29] = byte.MaxValue;
			if (settings.Type.BitwiseEquals(OutgoingSettingsType.Fan))
			{
				frame[29] = (byte)FanCurveSettings.DefaultPointsCount;
				foreach (FanCurveSettings item2 in from s in settings.FanCurveSettings
					where (byte)s.Index <= 1
					select s)
				{
					// The lookup in CorrectDefaultCurve always finds item2's index, so it copies
					// into an existing curve rather than inserting into the list being enumerated.
					// It also runs before the write, so a replaced curve is what gets sent.
					CorrectDefaultCurve(settings, item2.Index);
					SetFanCurveSettings(frame, item2, (item2.Index == FanIndexType.Index0) ? 30 : 44);
				}
				if (logger != null)
				{
					DefaultCurveLogger.DebugPlatinumSettings(logger, "Write performance settings", settings);
					if (settings.FanSettings.Where((FanOutgoingSettings c) => PacketHelper.IsCurveMode(c.Mode)).Count() > 0)
					{
						logger.Info("New default curves were stored to device");
					}
					if (settings.PumpMode != PumpMode.NotSet)
					{
						logger.Info("Pump mode '{0}' was stored to device", settings.PumpMode);
					}
				}
			}
			if (logger != null && settings.StoreInEEPROM)
			{
				logger.Info("New performance and lighting settings were stored to EEPROM");
			}
			// The CRC8 covers 62 bytes starting at index 1, skipping the length byte.
			frame[frame.Length - 1] = Crc8Ccitt.Checksum(frame, 1, 62);
			return frame;
		}
	}
}
