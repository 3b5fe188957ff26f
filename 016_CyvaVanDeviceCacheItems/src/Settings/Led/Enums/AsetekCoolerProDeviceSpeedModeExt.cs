/*
 * Converts the speed enum to AsetekCoolerProSpeedMode by casting through byte, so the two enums'
 * numeric values must line up.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;

namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    internal static class AsetekCoolerProDeviceSpeedModeExt
    {
        internal static AsetekCoolerProSpeedMode ToAsetekCoolerProSpeedMode(this AsetekProDeviceLedSpeed speed)
        {
            return (AsetekCoolerProSpeedMode)(byte)speed;
        }
    }
}
