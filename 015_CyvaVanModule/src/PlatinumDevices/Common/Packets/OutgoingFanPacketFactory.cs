/*
 * Chooses the outgoing fan packet by protocol version and passes the logger, sequence counter,
 * settings and filling curve through unchanged. Unsupported versions throw
 * PlatinumDeviceException, as in the response-side factory. The V02 packet builds its frame inside
 * its constructor, so the returned object already holds that frame.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Exceptions;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;

using static CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile;


namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
	internal class OutgoingFanPacketFactory
	{
		public static OutgoingPacketBase GetPacket(CoolingLogger logger, PlatinumDeviceSequenceCounter sequenceCounter, OutgoingPumpFanSettings settings, SetPoints fillingCurve, ProtocolVersion protocol)
		{
			switch (protocol)
			{
				case ProtocolVersion.V01:
					return new OutgoingFanPacket(logger, sequenceCounter, settings, fillingCurve);
				case ProtocolVersion.V02:
					return new OutgoingFanPacketV2(logger, sequenceCounter, settings, fillingCurve);
				default:
					throw new PlatinumDeviceException("Unknown or unsupported protocol version.");
			}
		}
	}
}
