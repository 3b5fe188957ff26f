using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.Common.Settings.Entity
{
    /// <summary>
    /// Base fan settings
    /// </summary>
    internal abstract class FanBaseSettings
    {
        /// <summary>
        /// New fan settings start in NotSet mode rather than the enum's zero value.
        /// </summary>
        public FanBaseSettings()
        {
            Mode = FanMode.NotSet;
        }

        /// <summary>
        /// Gets or sets the fan index.
        /// </summary>
        /// <value>
        /// The index.
        /// </value>
        public FanIndexType Index { get; set; }

        /// <summary>
        /// Gets or sets the fan mode.
        /// </summary>
        /// <value>
        /// The mode.
        /// </value>
        public FanMode Mode { get; set; }

        /// <summary>
        /// Gets the fan power in percents
        /// </summary>
        /// <value>
        /// The power.
        /// </value>
        public byte Power { get; set; }

        /// <summary>
        /// Gets the fan speed in rpm
        /// </summary>
        /// <value>
        /// The speed.
        /// </value>
        public ushort Speed { get; set; }
    }
}
