/*
 * Builds the single outgoing frame that carries the Index2 fan's settings and, when present, its
 * custom curve. The frame starts filled with 255. Its header holds the payload length, the
 * sequence id combined with command code 3, and the countdown timer, followed by fixed bytes. The
 * fan block goes at offset 11, the curve point count at 29, and the curve from offset 30. A
 * checksum in the last byte closes the frame.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using System.Linq;
using SetPoints = CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile.SetPoints;

namespace CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler.Packets
{
    internal class H150iXTOutgoingFanPacket : OutgoingFanDefaultPackage
    {
        private CoolingLogger logger;
        private byte commandCode = 3;

        public H150iXTOutgoingFanPacket(CoolingLogger logger, PlatinumDeviceSequenceCounter sequenceCounter, OutgoingPumpFanSettings settings, SetPoints fillingCurve, bool debug = true)
            : base(sequenceCounter, fillingCurve, debug)
        {
            this.logger = logger;
            this.frames.Add(PrepareFrame(sequenceCounter.NextId, settings));
        }

        private byte[] PrepareFrame(byte sequenceId, OutgoingPumpFanSettings settings)
        {
            byte[] frame = new byte[Constants.PacketLenght];
            PacketHelper.Fill(frame, 255);
            frame[0] = Constants.XMCPayloadLenght;
            // Sequence ids step by 8, so OR-ing in the command code keeps both. Example: id 16
            // gives 16 | 3 = 19, and the mock counter's 0 gives 3.
            frame[1] = (byte)(sequenceId | commandCode);
            frame[2] = settings.CountdownTimer;
            frame[3] = 0;
            frame[4] = 255;
            frame[5] = 5;
            frame[11] = 255;
            frame[17] = 255;
            frame[23] = 255;
            frame[29] = 255;
            // Without the Fan type bit or an Index2 fan entry, the fan, point count and curve
            // bytes stay 255.
            if (OutgoingSettingsTypeExt.BitwiseEquals(settings.Type, OutgoingSettingsType.Fan))
            {
                FanOutgoingSettings fanOutgoingSettings = (from s in settings.FanSettings
                                                           where s.Index == FanIndexType.Index2
                                                           select s).FirstOrDefault<FanOutgoingSettings>();
                if (fanOutgoingSettings != null)
                {
                    SetFanSettings(frame, fanOutgoingSettings, 11);
                    if (settings.HaveCustomCurve)
                    {
                        // The point count is written whenever a custom curve is flagged, even if
                        // no Index2 curve is found, in which case the curve bytes stay 255.
                        frame[29] = (byte)FanCurveSettings.DefaultPointsCount;
                        FanCurveSettings fanCurveSettings = (from s in settings.FanCurveSettings
                                                             where s.Index == FanIndexType.Index2
                                                             select s).FirstOrDefault<FanCurveSettings>();
                        if (fanCurveSettings != null)
                        {
                            CorrectDefaultCurve(settings, fanCurveSettings.Index);
                            SetFanCurveSettings(frame, fanCurveSettings, 30);
                        }
                    }
                }
            }
            // The last byte holds a CRC-8 CCITT checksum computed from the frame with arguments 1
            // and 62, after every other byte is set.
            frame[frame.Length - 1] = Crc8Ccitt.Checksum(frame, 1, 62);
            return frame;
        }
    }
}
