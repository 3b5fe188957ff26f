/*
 * Identification strings for Revenant, its bootloader and its LED variant (1d02, 1d03, 1d02led),
 * matching DeviceTypeDetector; derives from ProFanDeviceDefinition and is not sealed.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public class RevenantDeviceDefinition : ProFanDeviceDefinition
    {
        public static readonly DeviceDistinguishInfo DistinguishInfo = new DeviceDistinguishInfo("1d02", "1b1c");

        public static readonly DeviceDistinguishInfo BootloaderDistinguishInfo = new DeviceDistinguishInfo("1d03", "1b1c");

        public static readonly DeviceDistinguishInfo LedDistinguishInfo = new DeviceDistinguishInfo("1d02led", "1b1c");
    }
}
