/*
 * Gives the base provider the product IDs for Revenant hardware. The hex strings are parsed on
 * every read: 1d03 gives 7427 for the bootloader, and 1d02 gives 7426 for the normal device.
 */
using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Revenant
{
    internal class RevenantDevicesProvider : ProDevicesProvider<IRevenantDevice, IRevenantBootloader>
    {
        public RevenantDevicesProvider(IProDeviceFactory<IRevenantDevice, IRevenantBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor) : base(factory, initialDeviceMonitor) { }
        protected override int BootloaderPid { get { return int.Parse("1d03", NumberStyles.AllowHexSpecifier); } }
        protected override int DevicePid { get { return int.Parse("1d02", NumberStyles.AllowHexSpecifier); } }
    }
}
