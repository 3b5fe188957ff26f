/*
 * Specializes the generic provider with Antigua product IDs, parsed from hex on each access.
 */
using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Antigua
{
    internal class AntiguaDevicesProvider : ProDevicesProvider<IAntiguaDevice, IAntiguaBootloader>
    {
        public AntiguaDevicesProvider(IProDeviceFactory<IAntiguaDevice, IAntiguaBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor) : base(factory, initialDeviceMonitor)
        {
        }

        /// <summary>
        /// "0c0c" parses to 0x0C0C, used when listing bootloaders; devices use 0x0C0B.
        /// </summary>
        protected override int BootloaderPid => int.Parse("0c0c", NumberStyles.AllowHexSpecifier);

        protected override int DevicePid => int.Parse("0c0b", NumberStyles.AllowHexSpecifier);
    }
}
