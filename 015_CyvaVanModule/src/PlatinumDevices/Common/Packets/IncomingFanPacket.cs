/*
 * Parses a protocol V01 fan-settings response into settings marked for fan, pump and
 * safety-profile writes. After the checksum check it moves the shared cursor to fixed offsets. The
 * safety profile starts at 6, the two fan mode bytes sit at 17 and 23, and the point count of the
 * single curve sits at 35.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using System;


namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class IncomingFanPacket : IncomingFanPacketBase
	{
		public IncomingFanPacket(CommandCode code, byte[] data)
			: base(code, data)
		{
		}

		public override OutgoingPumpFanSettings ToFanSettings(CoolingLogger logger)
		{
			OutgoingPumpFanSettings outgoingPumpFanSettings = new OutgoingPumpFanSettings(OutgoingSettingsType.Fan | OutgoingSettingsType.Pump | OutgoingSettingsType.FanSafetyProfile);
			Verify();
			CursorTo(6);
			// A zero flag byte means the four thresholds in bytes 7 to 10 are present; otherwise
			// the profile keeps the values it was constructed with.
			if (GetValue<byte>() == 0)
			{
				outgoingPumpFanSettings.FanSafetyProfileSettings.Tdeactivate = GetValue<byte>();
				outgoingPumpFanSettings.FanSafetyProfileSettings.Tactivate = GetValue<byte>();
				outgoingPumpFanSettings.FanSafetyProfileSettings.Trampstart = GetValue<byte>();
				outgoingPumpFanSettings.FanSafetyProfileSettings.Tmax = GetValue<byte>();
			}
			CursorTo(17);
			outgoingPumpFanSettings.FanSettings.Add(new FanOutgoingSettings
			{
				Index = FanIndexType.Index0,
				Mode = (FanMode)GetValue<byte>()
			});
			CursorTo(23);
			outgoingPumpFanSettings.FanSettings.Add(new FanOutgoingSettings
			{
				Index = FanIndexType.Index1,
				Mode = (FanMode)GetValue<byte>()
			});
			CursorTo(35);
			int pointsCount = GetValue<byte>();
			// Only fan 0's curve is read, and its points start at 36, right after the count.
			FanCurveSettings item = ReadCurve(FanIndexType.Index0, pointsCount);
			outgoingPumpFanSettings.FanCurveSettings.Add(item);
			return outgoingPumpFanSettings;
		}
	}
}
