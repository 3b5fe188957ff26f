/*
 * Identification strings for Jotun, its bootloader and its LED variant, the same pids
 * DeviceTypeDetector maps to Jotun, JotunBootloader and JotunLed; this class derives from
 * ProFanDeviceDefinition.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public sealed class JotunDeviceDefinition : ProFanDeviceDefinition
    {
        public static readonly DeviceDistinguishInfo DistinguishInfo = new DeviceDistinguishInfo("1d00", "1b1c");

        public static readonly DeviceDistinguishInfo BootloaderDistinguishInfo = new DeviceDistinguishInfo("1d01", "1b1c");

        public static readonly DeviceDistinguishInfo LedDistinguishInfo = new DeviceDistinguishInfo("1d00led", "1b1c");
    }
}
