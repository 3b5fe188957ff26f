/*
 * Tells the shared devices provider which USB product IDs mark a SpecOmega bootloader and a
 * SpecOmega device; all other behaviour is inherited.
 */
using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.SpecOmega
{
    internal class SpecOmegaDevicesProvider : ProDevicesProvider<ISpecOmegaDevice, ISpecOmegaBootloader>
    {
        public SpecOmegaDevicesProvider(IProDeviceFactory<ISpecOmegaDevice, ISpecOmegaBootloader> factory, 
            IInitialDevicesSettingsMonitor initialDeviceMonitor) : base(factory, initialDeviceMonitor)
        {
        }

        protected override int BootloaderPid
        {
            // Parsed from hex on every read: "1d05" gives 0x1D05, which is 7429, one above the
            // device ID of 7428.
            get { return int.Parse("1d05", NumberStyles.AllowHexSpecifier); }
        }

        protected override int DevicePid
        {
            get { return int.Parse("1d04", NumberStyles.AllowHexSpecifier); }
        }
    }
}
