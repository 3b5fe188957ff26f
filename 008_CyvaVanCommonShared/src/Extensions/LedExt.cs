using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.DevicesDefinitions.KeyboardDeviceLed;
using CyvaVan.Common.DevicesDefinitions.Led.Components.Shared;
using CyvaVan.Common.Shared.Data.Boards;
using CyvaVan.Common.Shared.Data.Devices;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Views;
using CyvaVan.Common.Shared.Views.Led;
using CyvaVan.Common.Shared.Views.Led.Logic.Settings;

namespace CyvaVan.Common.Shared.Extensions
{
    public static class LedExt
    {
        /// <summary>
        /// Only Left and Right count as horizontal; every other direction value, including any
        /// added later, returns false.
        /// </summary>
        public static bool IsHorizontal(this LedStripGroupDirection direction)
        {
            return direction == LedStripGroupDirection.Left || direction == LedStripGroupDirection.Right;
        }
    }
}
