/*
 * Adds nothing to BaseProDeviceBootloader beyond setting DeviceName at construction, so all of its
 * behaviour comes from that base class.
 */
using CyvaVan.Common.Shared.Communication;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Device;
using CyvaVan.DeviceCache.Items.Settings.Led;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class SpecOmegaDeviceBootloader : BaseProDeviceBootloader
    {
        public SpecOmegaDeviceBootloader(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            DeviceName = "Spec Omega RGB bootloader";
        }
    }
}
