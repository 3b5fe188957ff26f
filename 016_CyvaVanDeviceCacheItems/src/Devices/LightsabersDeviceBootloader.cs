using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>Elmetec LT100 Bootloader.</summary>
    public class LightsabersDeviceBootloader : BaseProDeviceBootloader
    {
        /// <summary>Initializes a new instance of the LightsabersDeviceBootloader class with id as id.</summary>
        /// <param name="id">The id.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        public LightsabersDeviceBootloader(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            // The suffix separates the bootloader entry from the device entry.
            DeviceName = "LT100 Smart Lighting Tower bootloader";
        }
    }
}
