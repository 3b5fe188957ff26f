/*
 * Bootloader-mode counterpart of the kit's device; it adds nothing to the base bootloader except a
 * fixed display name set at construction.
 */
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class BorealisDeviceBootloader : BaseProDeviceBootloader
    {
        public BorealisDeviceBootloader(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            this.DeviceName = "ELMETEC Ambient Lighting Starter Kit Bootloader";
        }
    }
}
