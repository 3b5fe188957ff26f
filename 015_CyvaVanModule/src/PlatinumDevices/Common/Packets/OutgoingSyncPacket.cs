/*
 * Builds one status-request frame: the length byte, the bare sequence id with no command code ORed
 * in, the bytes 0xFF and 0x00, zeros elsewhere, and a checksum of 62 bytes from index 1 in the
 * last byte.
 */
using CyvaVan.Module.PlatinumDevices.Common.Utils;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingSyncPacket : OutgoingPacketBase
	{
		public OutgoingSyncPacket(PlatinumDeviceSequenceCounter sequenceCounter)
			: base(sequenceCounter)
		{
			frames.Add(PrepareFrame(sequenceCounter.NextId));
		}

		private byte[] PrepareFrame(byte sequenceId)
		{
			byte[] usbPacket = new byte[Constants.PacketLenght];

			usbPacket[0] = Constants.XMCPayloadLenght;
			usbPacket[1] = sequenceId;
			usbPacket[2] = 0xFF;
			usbPacket[3] = 0x00;
			usbPacket[usbPacket.Length - 1] = Crc8Ccitt.Checksum(usbPacket, offset: 1, length: 62);

			return usbPacket;
		}
	}
}
