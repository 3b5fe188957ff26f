/*
 * Builds one write frame from pump/fan settings. The frame is a PacketLenght-byte buffer filled
 * with 0xFF, with a header holding the payload length, sequence id, countdown timer and EEPROM
 * flag. The settings' type flags and HaveCustomCurve then choose which fan, pump and curve
 * sections are written, and a CRC goes in the last byte. Each construction takes the next sequence
 * id from the shared counter.
 */
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using System;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Packets
{
    internal class CujoOutgoingFanPacket : OutgoingFanPacketBase
    {
        private static FanMode legacyFanMode = FanMode.NotSet;
        private static int legacyFanPWM = -1;

        /// <summary>
        /// May be null; logging is then skipped, but the frame is still built.
        /// </summary>
        private CoolingLogger logger = null;

        public CujoOutgoingFanPacket(CoolingLogger logger, PlatinumDeviceSequenceCounter sequenceCounter, OutgoingPumpFanSettings settings, bool debug = true)
            : base(sequenceCounter)
        {
            this.logger = logger;
            frames.Add(PrepareFrame(sequenceCounter.NextId, settings, debug));
        }

        private byte[] PrepareFrame(byte sequenceId, OutgoingPumpFanSettings settings, bool debug)
        {
            byte[] frame = new byte[Constants.PacketLenght];
            // Because of this pre-fill, every byte not written below keeps 0xFF, including
            // sections whose type flag is off.
            PacketHelper.Fill(frame, 0xFF);
            frame[0] = Constants.XMCPayloadLenght;
            frame[1] = sequenceId;
            frame[2] = settings.CountdownTimer;
            frame[3] = (byte)(settings.StoreInEEPROM ? 0x55 : 0);

            frame[4] = 0xFF;
            frame[5] = 0x05;

            frame[6] = 0xFF;

            frame[11] = 0xFF;

            frame[17] = 0xFF;

            if (settings.Type.BitwiseEquals(OutgoingSettingsType.Fan))
            {
                SetFanSettings(frame, settings.FanSettings[0], 11);
            }
            if (settings.Type.BitwiseEquals(OutgoingSettingsType.Pump))
            {
                // Byte 23
                frame[23] = (byte)settings.PumpMode;
                // Bytes 26-27
                ushort externalTemperature = (ushort)(Convert.ToDouble(settings.PumpExternalTemperature) * 256);
                frame[26] = GetLowerByte(externalTemperature);
                frame[27] = GetUpperByte(externalTemperature);
            }
            else
            {
                frame[23] = 0xFF;
            }

            // Byte 29 Number of Fan Curve Segments
            frame[29] = 0xFF;

            if (settings.HaveCustomCurve)
            {
                frame[29] = (byte)FanCurveSettings.DefaultPointsCount;
                foreach (FanCurveSettings curveSettings in settings.FanCurveSettings) // Write both when at least one set.
                {
                    // Curve index 0 is written at offset 0x1E (30), and any other index at 0x2C
                    // (44).
                    SetFanCurveSettings(frame, curveSettings, (byte)curveSettings.Index == 0 ? (byte)0x1E : (byte)0x2C);
                }
            }
            // Computed after all other writes so it covers the finished frame; changing any byte
            // afterwards would invalidate it.
            frame[frame.Length - 1] = Crc8Ccitt.Checksum(frame, 1, 62);
            if (logger != null)
            {
                DefaultCurveLogger.DebugCujoSettings(logger, "Write performance settings", settings);
            }
            if (logger != null && settings.StoreInEEPROM)
            {
                logger.Info("New performance and lighting settings were stored to EEPROM");
            }
            return frame;
        }
    }
}
