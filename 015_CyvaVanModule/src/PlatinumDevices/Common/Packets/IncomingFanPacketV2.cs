/*
 * Parses a protocol V02 fan-settings response with the same flow as the V01 parser but a tighter
 * layout. The fan mode bytes sit at 11 and 17, the curve point count sits at 29, and curves are
 * read for both fans. These offsets are the ones OutgoingFanPacketV2 writes its frame sections to,
 * so the layout read here is the layout that class sends.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using System;


namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class IncomingFanPacketV2 : IncomingFanPacketBase
	{
		public IncomingFanPacketV2(CommandCode code, byte[] data)
			: base(code, data)
		{
		}

		public override OutgoingPumpFanSettings ToFanSettings(CoolingLogger logger)
		{
			OutgoingPumpFanSettings outgoingPumpFanSettings = new OutgoingPumpFanSettings(OutgoingSettingsType.Fan | OutgoingSettingsType.Pump | OutgoingSettingsType.FanSafetyProfile);
			Verify();
			CursorTo(6);
			// A zero flag byte means the thresholds follow in bytes 7 to 10; OutgoingFanPacketV2
			// writes the same zero flag.
			if (GetValue<byte>() == 0)
			{
				outgoingPumpFanSettings.FanSafetyProfileSettings.Tdeactivate = GetValue<byte>();
				outgoingPumpFanSettings.FanSafetyProfileSettings.Tactivate = GetValue<byte>();
				outgoingPumpFanSettings.FanSafetyProfileSettings.Trampstart = GetValue<byte>();
				outgoingPumpFanSettings.FanSafetyProfileSettings.Tmax = GetValue<byte>();
			}
			CursorTo(11);
			outgoingPumpFanSettings.FanSettings.Add(new FanOutgoingSettings
			{
				Index = FanIndexType.Index0,
				Mode = (FanMode)GetValue<byte>()
			});
			CursorTo(17);
			outgoingPumpFanSettings.FanSettings.Add(new FanOutgoingSettings
			{
				Index = FanIndexType.Index1,
				Mode = (FanMode)GetValue<byte>()
			});
			CursorTo(29);
			int pointsCount = GetValue<byte>();
			FanCurveSettings item = ReadCurve(FanIndexType.Index0, pointsCount);
			outgoingPumpFanSettings.FanCurveSettings.Add(item);
			// Fan 1's curve uses the same count byte and starts wherever fan 0's pairs ended.
			item = ReadCurve(FanIndexType.Index1, pointsCount);
			outgoingPumpFanSettings.FanCurveSettings.Add(item);
			return outgoingPumpFanSettings;
		}
	}
}
