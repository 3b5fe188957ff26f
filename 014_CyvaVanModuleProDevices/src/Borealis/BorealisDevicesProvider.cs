/*
 * Specializes the generic provider for Borealis by supplying the two USB product IDs it uses to
 * tell the running device from its bootloader.
 */
using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using HidSharp;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Borealis
{
    internal class BorealisDevicesProvider : ProDevicesProvider<IBorealisDevice, IBorealisBootloader>
    {
        public BorealisDevicesProvider(IProDeviceFactory<IBorealisDevice, IBorealisBootloader> factory,
            IInitialDevicesSettingsMonitor initialDeviceMonitor) : base (factory, initialDeviceMonitor)
        {
        }

        /// <summary>
        /// The hex text is parsed again on every read of the property.
        /// </summary>
        protected override int BootloaderPid => int.Parse("0c1f", NumberStyles.AllowHexSpecifier);

        protected override int DevicePid => int.Parse("0c1e", NumberStyles.AllowHexSpecifier);
    }
}
