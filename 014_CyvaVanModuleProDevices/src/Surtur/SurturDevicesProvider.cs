/*
 * Surtur devices provider that supplies the product ids separating normal devices from
 * bootloaders, both parsed from hex strings.
 */
using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;

namespace CyvaVan.Module.ProDevices.Surtur
{
    internal class SurturDevicesProvider : ProDevicesProvider<ISurturDevice, ISurturBootloader>
    {
        public SurturDevicesProvider(IProDeviceFactory<ISurturDevice, ISurturBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor)
        : base(factory, initialDeviceMonitor)
        {
        }

        protected override int BootloaderPid
        {
            // Parsed as hexadecimal with no prefix, so "1D09" gives 0x1D09, which is 7433;
            // DevicePid is one lower at 7432.
            get { return int.Parse("1D09", NumberStyles.AllowHexSpecifier); }
        }

        protected override int DevicePid
        {
            get { return int.Parse("1D08", NumberStyles.AllowHexSpecifier); }
        }
    }
}
