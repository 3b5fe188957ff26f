/*
 * Decodes a fan-configuration reply into outgoing pump/fan settings. After verification it reads
 * fan 0's mode at byte 11, then reads a point count at byte 29 followed by two curves read back to
 * back with that same count.
 */
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using System;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Packets
{
    internal class CujoIncomingFanPacket : IncomingPacketBase
    {
        public CujoIncomingFanPacket(CommandCode code, byte[] data)
            : base(code, data)
        {
        }

        public OutgoingPumpFanSettings ToSettings(CoolingLogger logger)
        {
            OutgoingPumpFanSettings outgoingSettings = new OutgoingPumpFanSettings(OutgoingSettingsType.Undefined);

            Verify();
            CursorTo(11);
            outgoingSettings.FanSettings.Add(new FanOutgoingSettings { Index = FanIndexType.Index0, Mode = (FanMode)GetValue<byte>() });  // Fan mode
            CursorTo(29);
            var dataCurvesSize = (int)GetValue<byte>();
            outgoingSettings.FanCurveSettings.Add(ReadCurve(FanIndexType.Index0, dataCurvesSize));
            outgoingSettings.FanCurveSettings.Add(ReadCurve(FanIndexType.Index1, dataCurvesSize));

            return outgoingSettings;
        }

        private FanCurveSettings ReadCurve(FanIndexType index, int pointsCount)
        {
            FanCurveSettings curve = new FanCurveSettings(index);
            // Each point is a temperature byte followed by a power byte; the number of points is
            // capped at the curve's array length.
            for (int i = 0; i < Math.Min(pointsCount, curve.Temps.Length); ++i)
            {
                curve.Temps[i] = GetValue<byte>();
                curve.Powers[i] = ReadPWM(GetValue<byte>());
            }
            return curve;
        }

        private byte ReadPWM(byte value)
        {
            // Rescales a 0–255 byte to a 0–100 percentage rounded to nearest: 128 gives (12800 +
            // 127) / 255 = 50, and 255 gives 100.
            return (byte)((value * 100 + 127) / 255);
        }
    }
}
