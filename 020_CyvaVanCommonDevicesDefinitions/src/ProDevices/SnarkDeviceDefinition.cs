/*
 * Identification strings for Snark (1d06) and its bootloader (1d07), matching DeviceTypeDetector,
 * with an output buffer size of 63.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public sealed class SnarkDeviceDefinition : ProDeviceDefinition
    {
        public static readonly DeviceDistinguishInfo DistinguishInfo = new DeviceDistinguishInfo("1d06", "1b1c");

        public static readonly DeviceDistinguishInfo BootloaderDistinguishInfo = new DeviceDistinguishInfo("1d07", "1b1c");

        public const int OutputBufferSize = 63;
    }
}
