/*
 * Supplies the two PID values the base provider needs, parsed from hex: 0C24 (3108) for
 * bootloaders and 0C23 (3107) for devices.
 */
using System.Globalization;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Module.ProDevices.Common;
using HidSharp;

namespace CyvaVan.Module.ProDevices.Lightsabers
{
    internal class LightsabersDevicesProvider : ProDevicesProvider<ILightsabersDevice, ILightsabersBootloader>
	{
        public LightsabersDevicesProvider(IProDeviceFactory<ILightsabersDevice, ILightsabersBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor)
            : base(factory, initialDeviceMonitor)
        {
        }

        /// <summary>
        /// The string is parsed again each time the property is read.
        /// </summary>
        protected override int BootloaderPid => int.Parse("0C24", NumberStyles.AllowHexSpecifier);
        protected override int DevicePid => int.Parse("0C23", NumberStyles.AllowHexSpecifier);
    }
}
