/*
 * Turns a list of RGB colors into up to four USB frames. The colors are split into chunks of 20,
 * and each chunk becomes one frame whose command code is 0x04 plus the chunk's position, so 45
 * colors give three frames with codes 0x04, 0x05 and 0x06.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Utils;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingLedPaletteColorPacket : OutgoingPacketBase
	{
		private byte BaseCommandCode = 0x04;
		private byte MaxFramesCount = 0x04;
		private byte ItemsPerPacket = 20;

		public OutgoingLedPaletteColorPacket(PlatinumDeviceSequenceCounter sequenceCounter, OutgoingLedPaletteColorSettings settings) 
			: base(sequenceCounter)
		{
			var packets = PacketHelper.SplitBySize(settings.Colors, ItemsPerPacket).ToList();
			// Chunks after the fourth get no frame.
			for (byte i = 0; i < Math.Min(packets.Count, MaxFramesCount); i++)
				frames.Add(PrepareFrame(sequenceCounter.NextId, packets[i], i));
		}

		private byte[] PrepareFrame(byte sequenceId, List<RgbColor> colors, byte offset)
		{
			var commandCode = BaseCommandCode + offset;

			byte[] usbPacket = new byte[Constants.PacketLenght];
			PacketHelper.Fill(usbPacket, 0x00);

			byte currentPacketIndex = 0;

			usbPacket[currentPacketIndex++] = Constants.XMCPayloadLenght;
			// The sequence id and the command code are merged by bitwise OR, so they share byte 1.
			usbPacket[currentPacketIndex++] = (byte)(sequenceId | commandCode);

			foreach (RgbColor color in colors)
			{
				// Each color takes three bytes in blue, green, red order; 20 colors fill bytes 2
				// to 61, and unused bytes stay 0x00.
				usbPacket[currentPacketIndex++] = color.Blue;
				usbPacket[currentPacketIndex++] = color.Green;
				usbPacket[currentPacketIndex++] = color.Red;
			}
			// The checksum covers 62 bytes starting at index 1, so the length byte is left out.
			usbPacket[usbPacket.Length - 1] = Crc8Ccitt.Checksum(usbPacket, offset: 1, length: 62);

			return usbPacket;
		}
	}
}
