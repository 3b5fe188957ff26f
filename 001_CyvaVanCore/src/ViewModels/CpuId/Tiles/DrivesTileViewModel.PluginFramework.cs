/*
 * Sets up the drives tile with a localized name, two SVG images (SSD logo first, then HDD logo)
 * and large-tile dimensions. TilesOrderDefinitions lists this type at index 3 and gives it rank 3,
 * between the processor and single-drive view models.
 */
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.CpuId;
using CyvaVan.Common.DevicesDefinitions.Modules.CpuId;
using System.Windows;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Core.Modules;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.PluginFramework.Interfaces;
using CyvaVan.Core.Modules.CpuId;
using System.Windows.Media;
using CyvaVan.Common.DevicesDefinitions.CpuId;
using CyvaVan.Core.Core;
using CyvaVan.Common.DevicesDefinitions.Common.Device;
using CyvaVan.Common.DevicesDefinitions.DataContainer;
using CyvaVan.Common.CommonElements;

namespace CyvaVan.Core.ViewModels.CpuId.Tiles
{
	public class DrivesTileViewModel : TileViewModel
	{
		public DrivesTileViewModel(CpuIdSerialSettings settingsStorage)
		{
			TileName = Resources.Localization.Resources.DRIVES_LABEL;
			ImageData = new ImageSource[] { SvgImageSource.FromMedia(CpuIdImagesLoader.SsdLogo), SvgImageSource.FromMedia(CpuIdImagesLoader.HddLogo) };
			// Both dimensions use the Large tile type, and the height comes from the small-space
			// variant of the height helper.
			Height = ViewHelpers.GetHeightWithSmallSpace(Common.DevicesDefinitions.Common.TileType.Large);
			Width = ViewHelpers.GetWidth(Common.DevicesDefinitions.Common.TileType.Large);
		}
	}
}
