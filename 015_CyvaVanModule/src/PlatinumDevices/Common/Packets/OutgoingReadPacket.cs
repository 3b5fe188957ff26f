using System;
using CyvaVan.Common.Shared;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
    /// <summary>
    /// Represents an outgoing packet that is placed into hid reports to request board information from device.
    /// </summary>
    class OutgoingReadPacket : OutgoingPacketBase
    {
        #region Constructors

        /// <summary>
        /// Initialize new instance of OutgoingPacket.
        /// </summary>
        /// <param name="command">Read packet command.</param>
        /// <param name="sequenceCounter">Sequence counter.</param>
        public OutgoingReadPacket(CommandCode command, PlatinumDeviceSequenceCounter sequenceCounter)
            : base(sequenceCounter)
        {
            this.frames.Add(PrepareFrame(command, sequenceCounter.NextId));
        }

        #endregion

        #region Private Members

        private Byte[] PrepareFrame(CommandCode command, Byte sequenceId)
        {
            // The frame is a zero-filled buffer of PacketLenght bytes; only the header fields and
            // the checksum are written.
            Byte[] frame = new Byte[Constants.PacketLenght];

            frame[0] = Constants.XMCPayloadLenght;
            frame[1] = sequenceId;
            // Byte 2 is fixed at 0xFF and byte 3 holds the command code.
            frame[2] = 0xFF;
            frame[3] = (Byte)command;
            // Bytes 1 to 62 are covered by the CRC, so the length byte at 0 is excluded. The last
            // byte only falls outside that range when PacketLenght is at least 64.
            frame[frame.Length - 1] = Utils.Crc8Ccitt.Checksum(frame, 1, 62);

            return frame;
        }

        #endregion
    }
}
