using CyvaVan.Module.PlatinumDevices.Common.Utils;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
    /// <summary>
    /// Cujo Direct lighting packet
    /// </summary>
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.Packets.OutgoingPacketBase" />
    internal class OutgoingDirectLedPacket : OutgoingPacketBase
    {
        public OutgoingDirectLedPacket(PlatinumDeviceSequenceCounter sequenceCounter, bool enable, byte brightness) : base(sequenceCounter)
        {
            // Each packet holds exactly one frame, built from the next sequence id.
            frames.Add(PrepareFrame(sequenceCounter.NextId, enable, brightness));
        }

        /// <summary>
        /// Prepares the frame.
        /// </summary>
        /// <param name="sequenceId">The sequence id.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        /// <param name="brightness">The brightness.</param>
        /// <returns></returns>
        private byte[] PrepareFrame(byte sequenceId, bool enable, byte brightness)
        {
            var frame = new byte[Constants.PacketLenght];

            // Bytes not set below stay 0xff.
            PacketHelper.Fill(frame, 0xff);

            frame[0] = Constants.XMCPayloadLenght;
            // The low bit of the sequence byte is forced on for lighting frames.
            frame[1] = (byte)(sequenceId | 0x01);
            frame[2] = (byte)(enable ? 1 : 0);
            frame[3] = 0x01;
            frame[17] = 127;
            frame[18] = 127;
            frame[19] = 127;
            frame[20] = 127;

            //clear palette
            for (int i = 0; i < 6; i++)
                frame[22 + i * 5] = 0;

            frame[52] = GetBrightness(brightness);

            // CRC covers bytes 1 to 62 and is stored in the last byte, so it must be computed
            // after every other byte is written.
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
