/*
 * An outgoing packet as its sequence counter plus the ordered list of byte-array frames it is made
 * of.
 */
using System.Collections.Generic;
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.Common.Packets
{
    internal interface IOutgoingPacket
    {
        PlatinumDeviceSequenceCounter SequenceCounter { get; }

        List<byte[]> Frames { get; }
    }
}
