/*
 * Base class for the protocol-specific fan response parsers. It adds a curve reader and a
 * duty-cycle converter on top of the cursor-based byte reader.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using System;


namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal abstract class IncomingFanPacketBase : IncomingPacketBase
	{
		public IncomingFanPacketBase(CommandCode code, byte[] data)
			: base(code, data)
		{
		}

		public abstract OutgoingPumpFanSettings ToFanSettings(CoolingLogger logger);

		protected FanCurveSettings ReadCurve(FanIndexType index, int pointsCount)
		{
			FanCurveSettings fanCurveSettings = new FanCurveSettings(index);
			// Reads temperature and power bytes in pairs from the cursor. A count above
			// DefaultPointsCount is capped, and the extra pairs are left unread.
			for (int i = 0; i < Math.Min(pointsCount, FanCurveSettings.DefaultPointsCount); i++)
			{
				fanCurveSettings.Temps[i] = GetValue<byte>();
				fanCurveSettings.Powers[i] = ReadPWM(GetValue<byte>());
			}
			return fanCurveSettings;
		}

		protected byte ReadPWM(byte value)
		{
			// Rounds a 0–255 duty byte to a percentage: 255 gives 100, and 128 gives (12800 + 127)
			// / 255 = 50.
			return (byte)((value * 100 + 127) / 255);
		}
	}
}
