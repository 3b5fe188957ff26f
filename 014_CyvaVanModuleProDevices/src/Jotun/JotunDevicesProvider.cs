/*
 * Specializes the generic pro-device provider for Jotun hardware by supplying the USB product ids
 * that tell ordinary devices apart from devices in bootloader mode.
 */
using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Jotun
{
    internal class JotunDevicesProvider : ProDevicesProvider<IJotunDevice, IJotunBootloader>
    {
        public JotunDevicesProvider( CyvaVan.Module.ProDevices.Common.IProDeviceFactory<IJotunDevice, IJotunBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor ) : base(factory, initialDeviceMonitor)
        {
        }

        protected override int BootloaderPid
        {
            // Hex 1d01, which is 7425, parsed on every read. The device id 1d00 (7424) differs
            // only in the lowest bit.
            get { return int.Parse( "1d01", NumberStyles.AllowHexSpecifier ); }
        }

        protected override int DevicePid
        {
            get { return int.Parse( "1d00", NumberStyles.AllowHexSpecifier ); }
        }
    }
}
