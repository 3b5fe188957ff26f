/*
 * Builds the single 64-byte frame that writes fan, pump and fan safety settings to the device. The
 * frame starts filled with 0xff. Each section is written only when settings.Type includes its
 * OutgoingSettingsType flag: the safety profile at bytes 6 to 10, fan blocks at 17 and 23, pump at
 * 29 to 33, and the curve from 35 on. Skipped sections stay 0xff. The curve is taken from the fan
 * chosen by default mode after CorrectDefaultCurve has run. A CRC goes into the last byte, and
 * optional logging reports what was stored.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
    /// <summary>
    /// Cujo Fans Packet
    /// </summary>
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.Packets.OutgoingFanDefaultPackage" />
    internal class OutgoingFanPacket : OutgoingFanDefaultPackage
    {
        private CoolingLogger logger;

        public OutgoingFanPacket(CoolingLogger logger,
                                 PlatinumDeviceSequenceCounter sequenceCounter, 
                                 OutgoingPumpFanSettings settings, CoolerFanProfile.SetPoints fillingCurve, bool debug = true) : base(sequenceCounter, fillingCurve, debug)
        {
            // This is assigned before PrepareFrame runs because PrepareFrame reads logger;
            // swapping the two lines would skip all logging.
            this.logger = logger;
            frames.Add(PrepareFrame(sequenceCounter.NextId, settings));
        }

        /// <summary>
        /// Prepares the frame.
        /// </summary>
        /// <param name="sequenceId">The sequence id.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        private byte[] PrepareFrame(byte sequenceId, OutgoingPumpFanSettings settings)
        {
            var frame = new byte[Constants.PacketLenght];

            PacketHelper.Fill(frame, 0xff);

            frame[0] = Constants.XMCPayloadLenght;
            frame[1] = sequenceId;
            frame[2] = settings.CountdownTimer;
            // 0x55 requests storing to EEPROM; otherwise 0 is sent.
            frame[3] = settings.StoreInEEPROM ? (byte)0x55 : (byte)0;
            frame[4] = 0xff;
            frame[5] = 0x05;    // Enabling changing of fan safety profile

            if (settings.Type.BitwiseEquals(Enums.OutgoingSettingsType.FanSafetyProfile))
            {
                // An empty profile leaves bytes 6 to 10 at 0xff even when the flag is set.
                if (!settings.FanSafetyProfileSettings.IsEmpty)
                {
                    int pos = 6;
                    frame[pos++] = 0;
                    frame[pos++] = settings.FanSafetyProfileSettings.Tdeactivate;
                    frame[pos++] = settings.FanSafetyProfileSettings.Tactivate;
                    frame[pos++] = settings.FanSafetyProfileSettings.Trampstart;
                    frame[pos++] = settings.FanSafetyProfileSettings.Tmax;
                }
            }

            frame[17] = 0xff;
            frame[23] = 0xff;

            // Index 0 goes to offset 17 and every other index goes to 23.
            if (settings.Type.BitwiseEquals(Enums.OutgoingSettingsType.Fan))
                foreach (var fanSettings in settings.FanSettings)
                    SetFanSettings(frame, fanSettings, (byte)fanSettings.Index == 0 ? 17 : 23);

            frame[29] = 0xff;

            if (settings.Type.BitwiseEquals(Enums.OutgoingSettingsType.Pump))
            {
                frame[29] = (byte)settings.PumpMode;

                // External temperature is sent as fixed point with 8 fractional bits: 35.5 becomes
                // 35.5 * 256 = 9088, split across bytes 32 and 33.
                ushort value = (ushort)(System.Convert.ToDouble(settings.PumpExternalTemperature) * 256);
                frame[32] = GetLowerByte(value);
                frame[33] = GetUpperByte(value);
            }

            frame[35] = 0xff;

            if (settings.Type.BitwiseEquals(Enums.OutgoingSettingsType.Fan))
            {
                frame[35] = (byte)FanCurveSettings.DefaultPointsCount;

                var lastIndex = Enums.FanIndexType.Index0;

                // The curve sent belongs to the highest-index fan in one of the four default
                // modes; if there is none, fan 0 is used. Example: fan 0 in
                // DefaultUsingInternalTemp and fan 1 in DefaultUsingExternalTemp gives lastIndex =
                // fan 1.
                var defaultMode = settings.FanSettings.Where(c => c.Mode == Enums.FanMode.DefaultUsingInternalTemp ||
                    c.Mode == Enums.FanMode.DefaultUsingExternalTemp ||
                    c.Mode == Enums.FanMode.DefaultCPUGPUExternalTemp ||
                    c.Mode == Enums.FanMode.DefaultCPUGPUInternalTemp).OrderByDescending(c => c.Index).FirstOrDefault();

                if (defaultMode != null)
                    lastIndex = defaultMode.Index;

                CorrectDefaultCurve(settings, lastIndex);

                // This runs after CorrectDefaultCurve so the corrected curve is the one written;
                // FirstOrDefault yields null when no curve has lastIndex.
                var lastFanCurveSettings = settings.FanCurveSettings.FirstOrDefault(c => c.Index == lastIndex);

                SetFanCurveSettings(frame,
                                    lastFanCurveSettings,
                                    36);

                if (logger != null)
                {
                    // No fan setting may have lastIndex, for example when fan 0 is the
                    // fallback but is missing from the list.
                    var lastFanSettings = settings.FanSettings.FirstOrDefault(c => c.Index == lastIndex);

                    if (defaultMode != null)
                        DefaultCurveLogger.Debug(logger, "Write performance settings", lastFanCurveSettings, defaultMode);

                    if (lastFanSettings != null && PacketHelper.IsCurveMode(lastFanSettings.Mode))
                        logger.Info("New default curve was stored to device");

                    if (settings.PumpMode != Enums.PumpMode.NotSet)
                        logger.Info("Pump mode '{0}' was stored to device", settings.PumpMode);
                }
            }

            // This message depends only on StoreInEEPROM, not on which sections were written.
            if (logger != null && settings.StoreInEEPROM)
                logger.Info("New performance and lighting settings were stored to EEPROM");

            //crc
            frame[frame.Length - 1] = Crc8Ccitt.Checksum(frame, 1, 62);

            return frame;
        }
    }
}
