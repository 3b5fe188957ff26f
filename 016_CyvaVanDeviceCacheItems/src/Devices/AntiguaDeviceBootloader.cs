/*
 * Concrete bootloader device that hands its id and communication provider to the base class and
 * sets its display name.
 */
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    public class AntiguaDeviceBootloader : BaseProDeviceBootloader
    {
        public AntiguaDeviceBootloader(string id, ICommunicationProvider communicationProvider)
            : base(id, communicationProvider)
        {
            DeviceName = "Lighting Node PRO bootloader";
        }
    }
}
