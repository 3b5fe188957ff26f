/*
 * Adds the fan-specific byte encoders used by outgoing fan frames. One writes a six-byte block per
 * fan holding mode, speed, external temperature and power, and the other writes a curve of
 * temperature and power pairs.
 */
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using System;


namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingFanPacketBase : OutgoingPacketBase
	{
		public OutgoingFanPacketBase(PlatinumDeviceSequenceCounter sequenceCounter)
			: base(sequenceCounter)
		{
		}

		protected byte GetPWM(byte value)
		{
			// Scales a percentage to a 0–255 duty byte with rounding: 100 gives 255, and 50 gives
			// 12800 / 100 = 128.
			return (byte)((value * 255 + 50) / 100);
		}

		protected void SetFanSettings(byte[] data, FanOutgoingSettings settings, int baseIndex)
		{
			data[baseIndex++] = (byte)settings.Mode;
			data[baseIndex++] = GetLowerByte(settings.Speed);
			data[baseIndex++] = GetUpperByte(settings.Speed);
			ushort value = 0;
			if (settings.Mode == Enums.FanMode.DefaultUsingExternalTemp || settings.Mode == Enums.FanMode.DefaultCPUGPUExternalTemp)
			{
				// The temperature is sent multiplied by 256, so 30.5 becomes 7808; other modes
				// send zero here.
				value = (ushort)(Convert.ToDouble(settings.ExternalTemperature) * 256.0);
			}
			data[baseIndex++] = GetLowerByte(value);
			data[baseIndex++] = GetUpperByte(value);
			data[baseIndex++] = GetPWM(settings.Power);
		}

		protected void SetFanCurveSettings(byte[] data, FanCurveSettings settings, int baseIndex)
		{
			for (int i = 0; i < FanCurveSettings.DefaultPointsCount; i++)
			{
				data[baseIndex++] = settings.Temps[i];
				data[baseIndex++] = GetPWM(settings.Powers[i]);
			}
		}
	}
}
