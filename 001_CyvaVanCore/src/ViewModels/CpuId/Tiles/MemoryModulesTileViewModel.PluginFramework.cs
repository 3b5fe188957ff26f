/*
 * Sets up the memory modules tile with a localized name, a single colorful RAM SVG image and
 * large-tile dimensions. TilesOrderDefinitions lists this type at index 7 and gives it rank 7, so
 * it sorts right after the two display adapter view models.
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
using CyvaVan.Common.PluginFramework;

namespace CyvaVan.Core.ViewModels.CpuId.Tiles
{
	public class MemoryModulesTileViewModel : TileViewModel
	{
		public MemoryModulesTileViewModel(CpuIdSerialSettings settingsStorage)
		{
			TileName = Resources.Localization.Resources.TILE_NAME_MEMORY_MODULES;
			ImageData = new ImageSource[] { SvgImageSource.FromMedia(CpuIdImagesLoader.RamLogoColorful) };
			// This uses the same Large sizing as the drives tile, with the height taken from the
			// small-space helper.
			Height = ViewHelpers.GetHeightWithSmallSpace(Common.DevicesDefinitions.Common.TileType.Large);
			Width = ViewHelpers.GetWidth(Common.DevicesDefinitions.Common.TileType.Large);
		}
	}
}
