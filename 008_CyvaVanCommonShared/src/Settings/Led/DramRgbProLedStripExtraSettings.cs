using System;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings.Led
{
    /// <summary>
    /// Dram RGB Pro led strip extra settings.
    /// </summary>
    [Serializable]
    public class DramRgbProLedStripExtraSettings
    {
        public DramRgbProLedStripExtraSettings()
        {
        }

        public DramRgbProLedStripExtraSettings(SensorInstance instance) : this()
        {
            Sensor = instance;
        }

        /// <summary>
        /// Sensors the led strip belongs to.
        /// </summary>
        public SensorInstance Sensor { get; set; }

        /// <summary>
        /// Left-right all or up-down all orientation.
        /// </summary>
        public bool IsAll { get; set; }

        /// <summary>
        /// Down orientation mask.
        /// </summary>
        public int DownMask { get; set; }

        /// <summary>
        /// Check whether an index of an led storage tile is down orientated.
        /// </summary>
        public bool IsDown(int index)
        {
            // The index must lie between 0 and 31; the shift only uses the low five bits of the
            // index, so index 32 tests the same bit as index 0.
            return 0 != (this.DownMask & (1 << index));
        }

        /// <summary>
        /// Set up or down orientation for an led storage tile.
        /// </summary>
        public void SetUp(int index, bool isDown)
        {
            if (isDown)
            {
                this.DownMask = this.DownMask | (1 << index);
            }
            else
            {
                this.DownMask = this.DownMask & ~(1 << index);
            }
        }

        /// <summary>
        /// Default is the "all" orientation with every tile facing up.
        /// </summary>
        public static DramRgbProLedStripExtraSettings CreateDefaultExtraSettings(SensorInstance instance)
        {
            var settings = new DramRgbProLedStripExtraSettings(instance)
            {
                IsAll = true,
                DownMask = 0,
            };

            return settings;
        }
    }
}
