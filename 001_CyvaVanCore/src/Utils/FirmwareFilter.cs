/*
 * Chooses the file-dialog filter string for a device's firmware image. Each device view-model type
 * maps to one of three file extensions, and any other type gets an empty filter.
 */
using System;

using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Antigua;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda;
using CyvaVan.Core.ViewModels.BarbudaAntigua.Jotun;
using CyvaVan.Core.ViewModels.ProDevices.Crystal;
using CyvaVan.Core.ViewModels.ProDevices.Revenant;
using CyvaVan.Core.ViewModels.ProDevices.Snark;
using CyvaVan.Core.ViewModels.ProDevices.SpecOmega;
using CyvaVan.Core.ViewModels.ProDevices.Surtur;

namespace CyvaVan.Core.Utils
{
	public static class FirmwareFilter
	{
		/// <summary>
		/// The text before the pipe is shown in the dialog and the part after it is the match
		/// pattern, so "bin" gives "Firmware image (*.bin)|*.bin".
		/// </summary>
		private const string Filter = "Firmware image (*.{0})|*.{0}";
		private static readonly string cyacd = String.Format(Filter, "cyacd");
		private static readonly string bin = String.Format(Filter, "bin");
		private static readonly string efm8 = String.Format(Filter, "efm8");

		public static string GetFilter(DeviceViewModelBase device)
		{
			// Main and bootloader view models of a family share an extension, so a device in
			// either state accepts the same image type.
			if(device is BarbudaDeviceViewModel || device is BarbudaBootloaderDeviceViewModel ||
				device is JotunDeviceViewModel || device is JotunBootloaderDeviceViewModel ||
				device is RevenantDeviceViewModel || device is RevenantBootloaderDeviceViewModel ||
				device is SurturDeviceViewModel || device is SurturBootloaderDeviceViewModel ||
				device is CrystalDeviceViewModel || device is CrystalBootloaderDeviceViewModel)
			{
				return cyacd;
			}
			else if(device is AntiguaLedDeviceViewModel || device is AntiguaBootloaderDeviceViewModel ||
				device is SpecOmegaLedDeviceViewModel || device is SpecOmegaBootloaderDeviceViewModel ||
				device is SnarkLedDeviceViewModel || device is SnarkBootloaderDeviceViewModel)
			{
				return bin;
			}
			else if(device is AsetekCoolerProViewModel)
			{
				return efm8;
			}
			// Any other device type gets an empty filter.
			return String.Empty;
		}
	}
}
