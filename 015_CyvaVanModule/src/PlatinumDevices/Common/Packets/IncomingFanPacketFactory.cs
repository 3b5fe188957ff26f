/*
 * Picks the response parser by protocol version, since V01 and V02 differ in the byte offsets they
 * read. Any other version throws PlatinumDeviceException before any bytes are parsed.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class IncomingFanPacketFactory
	{
		public static IncomingFanPacketBase GetPacket(CommandCode code, byte[] result, ProtocolVersion protocol)
		{
			switch (protocol)
			{
			case ProtocolVersion.V01:
				return new IncomingFanPacket(code, result);
			case ProtocolVersion.V02:
				return new IncomingFanPacketV2(code, result);
			default:
				throw new PlatinumDeviceException("Unknown or unsupported protocol version.");
			}
		}
	}
}
