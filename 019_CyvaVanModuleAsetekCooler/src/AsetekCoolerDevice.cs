/*
 * Concrete cooler for the three matched product IDs: each poll sends the full runtime settings
 * packet and returns the parsed reply.
 */
using CyvaVan.Module.AsetekCooler.AsetekAPI;
using SiUSBXpWrapper;
using SIUSBXpWrapper;

namespace CyvaVan.Module.AsetekCooler
{
	[MatchDevice("1b1c", "0c02")]
	[MatchDevice("1b1c", "0c03")]
	[MatchDevice("1b1c", "0c07")]
	internal class AsetekCoolerDevice : AsetekCoolerBaseDevice
	{
		public AsetekCoolerDevice(string name, string vid, string pid, string serial, int index)
			: base(name, vid, pid, serial, index)
		{
		}

		protected override AsetekV1RuntimeReadings ReadValues()
		{
			try
			{
				return WriteAndReadWithRestart(runtimeSettings.ToByteArray(), (byte[] data) => new AsetekV1RuntimeReadings(data));
			}
			catch (USBDeviceReadException ex)
			{
				logger.Debug("Read error: {0}", ex.ErrorCode);
			}
			// Reached after a logged read error; null makes InternalUpdate skip the reading
			// entries.
			return null;
		}
	}
}
