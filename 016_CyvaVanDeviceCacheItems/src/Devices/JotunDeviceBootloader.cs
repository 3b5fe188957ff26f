using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>Elmetec 1000D Device Bootloader.</summary>
    public class JotunDeviceBootloader : BaseProDeviceBootloader
    {
        /// <summary>Initializes a new instance of the <see cref="JotunDeviceBootloader"/> class.</summary>
        /// <param name="id">The device id.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        public JotunDeviceBootloader(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            // The bootloader shares the device's base name with a suffix, so the two entries can
            // be told apart in the cache.
            DeviceName = "1000D bootloader";
        }
    }
}
