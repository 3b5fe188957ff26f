/*
 * Contract with a single read-write LimitedSoftwareMode flag.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    public interface ILimitedSoftwareModeSupported
    {
        bool LimitedSoftwareMode { get; set; }
    }
}
