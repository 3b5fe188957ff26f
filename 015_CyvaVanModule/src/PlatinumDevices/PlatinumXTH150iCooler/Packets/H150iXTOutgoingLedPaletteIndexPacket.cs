/*
 * Builds the LED palette index packet for the third-fan model by splitting the indexes into chunks
 * of ItemsPerPacket.
 */
using System.Linq;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Packets;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Utils;

namespace CyvaVan.Module.PlatinumDevices.PlatinumXTH150iCooler.Packets
{
    internal class H150iXTOutgoingLedPaletteIndexPacket: OutgoingLedPaletteIndexPacket
    {
        public H150iXTOutgoingLedPaletteIndexPacket(PlatinumDeviceSequenceCounter sequenceCounter,
            OutgoingLedPaletteIndexSettings settings)
            : base(sequenceCounter)
        {
            var packs = PacketHelper.SplitBySize(settings.Indexes, ItemsPerPacket).ToList();
            // Only the first chunk becomes a frame, passed with 0 as the third argument. An empty
            // index list adds no frame.
            if (packs.Count > 0)
            {
                frames.Add(PrepareFrame(sequenceCounter.NextId, packs[0], 0));
            }
        }
    }
}
