/*
 * Defines the bootloader device, which adds nothing to its base except a fixed display name.
 */
namespace CyvaVan.DeviceCache.Items.Devices
{
    using Common.Shared.Communication;

    public class BarbudaDeviceBootloader : BaseProDeviceBootloader
    {
        public BarbudaDeviceBootloader(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            this.DeviceName = "Commander PRO bootloader";
        }
    }
}
