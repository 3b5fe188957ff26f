/*
 * Capability contract: a check, CanAutodetect, alongside the Autodetect call.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    public interface IAutodetectSupported
    {
        void Autodetect();
        bool CanAutodetect();
    }
}
