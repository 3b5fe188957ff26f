/*
 * State packet type whose Clone copies the command code and makes a new copy of the data bytes, so
 * a clone shares no buffer.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class IncomingStatePacketBase : IncomingPacketBase
	{
		public IncomingStatePacketBase(CommandCode code, byte[] data) : base(code, data)
		{
		}

		public virtual IncomingStatePacketBase Clone()
		{
			return new IncomingStatePacketBase(this.code, this.data.Clone() as byte[]);
		}

	}
}
