/*
 * Tells the shared provider which HID product IDs belong to Barbuda hardware in normal mode and in
 * bootloader mode.
 */
namespace CyvaVan.Module.ProDevices.Barbuda
{
	using System.Globalization;

	using CyvaVan.Common.Shared.Communication;
	using CyvaVan.Module.ProDevices.Common;

	internal class BarbudaDevicesProvider : ProDevicesProvider<IBarbudaDevice, IBarbudaBootloader>
	{
		public BarbudaDevicesProvider(IProDeviceFactory<IBarbudaDevice, IBarbudaBootloader> factory, IInitialDevicesSettingsMonitor initialDeviceMonitor)
			: base(factory, initialDeviceMonitor)
		{
		}

		#region ProDevicesProvider

		protected override int BootloaderPid
		{
			get
			{
				// Hex "0c11" parses to 3089, one above the device ID 3088 parsed from "0c10".
				return int.Parse("0c11", NumberStyles.AllowHexSpecifier);
			}
		}

		protected override int DevicePid
		{
			get
			{
				return int.Parse("0c10", NumberStyles.AllowHexSpecifier);
			}
		}

		#endregion
	}
}
