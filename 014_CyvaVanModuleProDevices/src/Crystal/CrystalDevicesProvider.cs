/*
 * Specializes the generic provider for Crystal hardware by supplying the product IDs that separate
 * normal devices from bootloaders.
 */
namespace CyvaVan.Module.ProDevices.Crystal
{
    using Common;
    using CyvaVan.Common.Shared.Communication;
    using System.Globalization;

    internal class CrystalDevicesProvider : ProDevicesProvider<ICrystalDevice, ICrystalBootloader>
    {
        public CrystalDevicesProvider(IProDeviceFactory<ICrystalDevice, ICrystalBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor)
            : base(factory, initialDeviceMonitor)
        {
        }

        /// <summary>
        /// The hex string is parsed again on every read of the property; nothing is cached.
        /// </summary>
        protected override int BootloaderPid =>
            int.Parse("1d0b", NumberStyles.AllowHexSpecifier);

        protected override int DevicePid =>
            int.Parse("1d0a", NumberStyles.AllowHexSpecifier);
    }
}
