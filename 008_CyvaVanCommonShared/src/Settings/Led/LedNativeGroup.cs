using System;

namespace CyvaVan.Common.Shared.Settings.Led
{
    /// <summary>
    /// Per-group settings on a native channel; unlike LedStripGroup this sets a start index and a
    /// length.
    /// </summary>
    [Serializable]
    public class LedNativeGroup
    {
        /// <summary>
        /// Led groups start from the device to data out.
        /// </summary>
        public byte StartIndex { get; set; }

        /// <summary>
        /// Length of led groups.
        /// </summary>
        public byte Length { get; set; }

        /// <summary>
        /// Led strip light mode.
        /// </summary>
        public LedStripGroupMode Mode { get; set; }

        /// <summary>
        /// Led strip light effect speed.
        /// </summary>
        public LedStripGroupSpeed Speed { get; set; }

        /// <summary>
        /// Led strip light effect direction.
        /// </summary>
        public LedStripGroupDirection Direction { get; set; }

        /// <summary>
        /// Color type such as fixed or temp.
        /// </summary>
        public LedStripColorType ColorType { get; set; }

        /// <summary>
        /// Temperature sensor identifier.
        /// </summary>
        public byte TempId { get; set; }

        /// <summary>
        /// First led strip color
        /// </summary>
        public RgbColor ColorFirst { get; set; }

        /// <summary>
        /// Second led strip color.
        /// </summary>
        public RgbColor ColorSecond { get; set; }

        /// <summary>
        /// Third led strip color.
        /// </summary>
        public RgbColor ColorThird { get; set; }

        /// <summary>
        /// Temperature threshold based color 1.
        /// </summary>
        public ushort TempFirst { get; set; }

        /// <summary>
        /// Temperature threshold based color 2.
        /// </summary>
        public ushort TempSecond { get; set; }

        /// <summary>
        /// Temperature threshold based color 3.
        /// </summary>
        public ushort TempThird { get; set; }
    }
}
