/*
 * Holds the frames an outgoing packet sends, together with the sequence counter it was built with.
 * It also provides byte helpers used when the frames are filled.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingPacketBase : IOutgoingPacket
	{
		protected List<byte[]> frames;

		public PlatinumDeviceSequenceCounter SequenceCounter { get; private set; }

		public List<byte[]> Frames => frames;

		public OutgoingPacketBase(PlatinumDeviceSequenceCounter sequenceCounter)
		{
			SequenceCounter = sequenceCounter;
			frames = new List<byte[]>();
		}

		public bool IsSame(OutgoingPacketBase packet)
		{
			// Two packets count as the same only if they have the same number of frames and
			// identical bytes in each frame, compared in order.
			if (packet.Frames.Count != frames.Count)
			{
				return false;
			}
			for (int i = 0; i < frames.Count; i++)
			{
				if (!frames[i].SequenceEqual(packet.Frames[i]))
				{
					return false;
				}
			}
			return true;
		}

		protected byte GetRandomByte(Random random)
		{
			// The upper bound of Next is exclusive, so this returns 0 to 254.
			return (byte)random.Next(0, 255);
		}

		protected byte GetUpperByte(ushort value)
		{
			// For 0x1234 the upper byte is 0x12 and the lower byte is 0x34.
			return (byte)(value >> 8);
		}

		protected byte GetLowerByte(ushort value)
		{
			return (byte)(value & 0xFF);
		}
	}
}
