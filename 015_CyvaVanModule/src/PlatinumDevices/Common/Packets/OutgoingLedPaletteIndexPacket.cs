/*
 * Builds up to two USB frames of palette indexes, with 40 bytes per frame and command codes 0x02
 * and 0x03. Payload bytes that get no index stay 0xFF.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Utils;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingLedPaletteIndexPacket : OutgoingPacketBase
	{
		protected byte BaseCommandCode = 0x02;
		protected byte MaxFramesCount = 0x02;
		protected byte ItemsPerPacket = 40;

		/// <summary>
		/// Leaves the frame list empty; derived types can build frames with the protected
		/// PrepareFrame and fields.
		/// </summary>
		public OutgoingLedPaletteIndexPacket(PlatinumDeviceSequenceCounter sequenceCounter) 
			: base(sequenceCounter)
		{

		}

		public OutgoingLedPaletteIndexPacket(PlatinumDeviceSequenceCounter sequenceCounter, OutgoingLedPaletteIndexSettings settings) 
			: base(sequenceCounter)
		{
			var packets = PacketHelper.SplitBySize(settings.Indexes, ItemsPerPacket).ToList();
			// With 100 indexes the split gives chunks of 40, 40 and 20, and only the first two are
			// sent.
			for (byte i = 0; i < Math.Min(packets.Count, MaxFramesCount); i++)
				frames.Add(PrepareFrame(sequenceCounter.NextId, packets[i], i));
		}

		protected byte[] PrepareFrame(byte sequenceId, List<byte> indexes, byte offset)
		{
			var commandCode = BaseCommandCode + offset;

			byte[] usbPacket = new byte[Constants.PacketLenght];
			PacketHelper.Fill(usbPacket, 0xFF);

			byte currentPacketIndex = 0;

			usbPacket[currentPacketIndex++] = Constants.XMCPayloadLenght;
			usbPacket[currentPacketIndex++] = (byte)(sequenceId | commandCode);

			foreach (byte index in indexes)
				usbPacket[currentPacketIndex++] = index;

			// The checksum spans 62 bytes from index 1, so the length byte is not covered.
			usbPacket[usbPacket.Length - 1] = Crc8Ccitt.Checksum(usbPacket, offset: 1, length: 62);

			return usbPacket;
		}
	}
}
