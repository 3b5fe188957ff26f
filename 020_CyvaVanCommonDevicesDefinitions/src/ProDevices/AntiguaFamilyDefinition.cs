/*
 * Tests whether a device id belongs to the Antigua group by comparing vid and pid exactly against
 * the main DistinguishInfo of six definitions; no bootloader id is compared. The group's protocol
 * is fixed at VerP03, while the Barbuda group uses VerP04.
 */
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public static class AntiguaFamilyDefinition
    {
        public static readonly ProDeviceProtocol ActualProtocol = ProDeviceProtocol.VerP03;

        public static bool IsMember(DeviceDistinguishInfo deviceInfo)
        {
            return deviceInfo.Equals(AntiguaDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(SpecOmegaDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(SnarkDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(KauaiDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(BorealisDeviceDefinition.DistinguishInfo) ||
                   deviceInfo.Equals(LightsabersDeviceDefinition.DistinguishInfo);
        }
    }
}
