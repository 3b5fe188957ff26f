/*
 * Holds one LED color together with the strip index and group index it belongs to, so per-group
 * colors can be passed around as a single value.
 */
namespace CyvaVan.Module.ProDevices.Common
{
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
    using CyvaVan.Common.Shared.Settings;

    public class ProDeviceLedColorContainer
    {
        /// <summary>
        /// All three values are set here and stay writable afterwards.
        /// </summary>
        public ProDeviceLedColorContainer(ProDeviceLedStripIndexType ledStripIndex, ProDeviceLedGroupIndexType ledGroupIndex, RgbColor rgbColor)
        {
            this.LedStripIndex = ledStripIndex;
            this.LedGroupIndex = ledGroupIndex;
            this.RgbColor = rgbColor;
        }

        public RgbColor RgbColor { get; set; }

        public ProDeviceLedStripIndexType LedStripIndex { get; set; }

        public ProDeviceLedGroupIndexType LedGroupIndex { get; set; }
    }
}
