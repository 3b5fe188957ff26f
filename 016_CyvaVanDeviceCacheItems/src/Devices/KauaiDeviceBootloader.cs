using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>Elmetec Lighting Node CORE Device Bootoader.</summary>
    public class KauaiDeviceBootloader : BaseProDeviceBootloader
    {
        /// <summary>Initializes a new instance of the KauaiDeviceBootoader class.</summary>
        /// <param name="id">Bootloader id.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        public KauaiDeviceBootloader(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            // The suffixed name keeps the bootloader separate from the device of the same name.
            DeviceName = "Lighting Node CORE bootloader";
        }
    }
}
