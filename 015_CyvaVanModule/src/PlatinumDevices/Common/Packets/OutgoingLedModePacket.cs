/*
 * Builds the single 64-byte lighting frame from OutgoingLedModeSettings. It starts filled with
 * 0xff, then sets header bytes, optional temperature-proportional color stops at bytes 4 to 16,
 * and random color indexes at 20 and 21. Effect cycles are written from byte 22 in 5-byte slots,
 * brightness at 52 and a CRC in the last byte.
 */
using CyvaVan.Module.PlatinumDevices.Common.Utils;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared.Extensions;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
    /// <summary>
    /// Cujo Led packet
    /// </summary>
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.Packets.OutgoingPacketBase" />
    internal class OutgoingLedModePacket : OutgoingPacketBase
    {
        public OutgoingLedModePacket(PlatinumDeviceSequenceCounter sequenceCounter, OutgoingLedModeSettings settings) : base(sequenceCounter)
        {
            frames.Add(PrepareFrame(sequenceCounter.NextId, settings));
        }

        /// <summary>
        /// Prepares the frame.
        /// </summary>
        /// <param name="sequenceId">The sequence id.</param>
        /// <param name="settings">The settings.</param>
        /// <returns></returns>
        private byte[] PrepareFrame(byte sequenceId, OutgoingLedModeSettings settings)
        {
            byte index = 0;

            var frame = new byte[Constants.PacketLenght];

            PacketHelper.Fill(frame, 0xff);

            frame[0] = Constants.XMCPayloadLenght;
            // The sequence id is sent with its lowest bit forced to 1, e.g. 0x04 becomes 0x05.
            frame[1] = (byte)(sequenceId | 0x01);
            frame[2] = 0;
            frame[3] = 0x01;
            frame[4] = 255;

            frame[17] = 127;
            frame[18] = 127;
            frame[19] = 127;
            // Color indexes above 79 are replaced by 127, the same value bytes 17 to 19 carry; 0
            // to 79 matches the 80 LEDs DirectLedSettingsFactory allows.
            frame[20] = (byte)(settings.RandomColorIndex0 > 79 ? 127 : settings.RandomColorIndex0);
            frame[21] = (byte)(settings.RandomColorIndex1 > 79 ? 127 : settings.RandomColorIndex1);

            if (settings.EffectType == PlatinumDeviceLedEffectType.TemperatureProportional && settings.TemperatureSettings != null)
            {
                var ledSettings = settings.TemperatureSettings;

                // Fewer than three colors or temperatures skips the block, leaving bytes 4 to 16
                // as set above; entries beyond the third are ignored.
                if (ledSettings.Colors != null &&
                   ledSettings.Colors.Count >= 3 &&
                   ledSettings.Temps != null &&
                   ledSettings.Temps.Count >= 3)
                {
                    // Byte 4 is rewritten from 255 to 0, then three stops of temperature, blue,
                    // green and red fill bytes 5 to 16.
                    index = 4;
                    frame[index++] = 00;

                    for (int i = 0; i < 3; i++)
                    {
                        frame[index++] = (byte)ledSettings.Temps[i];
                        frame[index++] = ledSettings.Colors[i].Blue;
                        frame[index++] = ledSettings.Colors[i].Green;
                        frame[index++] = ledSettings.Colors[i].Red;
                    }

                    // Byte 19 is cleared only when the temperature stops were written.
                    frame[19] = 00;
                }
            }

            // The first byte of each of the six cycle slots is zeroed, so a slot without a cycle
            // keeps 0 there and 0xff in its other four bytes.
            frame[22] = 00;
            frame[27] = 00;
            frame[32] = 00;
            frame[37] = 00;
            frame[42] = 00;
            frame[47] = 00;

            frame[52] = 0xFF;

            index = 22;

            // Each cycle takes five bytes from 22 on: mode, rate as two bytes, then first and last
            // LED index; six cycles end at byte 51.
            foreach (var cycle in settings.Cycles)
            {
                frame[index++] = (byte)cycle.Mode;
                frame[index++] = GetLowerByte(cycle.Rate);
                frame[index++] = GetUpperByte(cycle.Rate);
                frame[index++] = cycle.FirstIndex;
                frame[index++] = cycle.LastIndex;
            }

            // Brightness is written after the cycles. GetBrightness maps percent to 0 to 255,
            // rounding to nearest: 50 gives (12750 + 50) / 100 = 128, and 100 gives 255.
            frame[52] = GetBrightness(settings.Brightness);
            frame[frame.Length - 1] = Crc8Ccitt.Checksum(frame, 1, 62);

            return frame;
        }

        /// <summary>
        /// Converts percents to device format
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns></returns>
        private byte GetBrightness(byte value) => (byte)(((value * 255) + 50) / 100);
    }
}
