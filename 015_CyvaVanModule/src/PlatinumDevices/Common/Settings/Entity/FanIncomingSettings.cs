using System;

namespace CyvaVan.Module.PlatinumDevices.Common.Settings.Entity
{
    /// <summary>
    /// Fan settings which is read from device
    /// </summary>
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.Settings.Entity.FanBaseSettings" />
    internal class FanIncomingSettings : FanBaseSettings
    {
        /// <summary>
        /// Gets the fan target power in percents
        /// </summary>
        /// <value>
        /// The target power.
        /// </value>
        public byte TargetPower { get; set; }

        /// <summary>
        /// Gets the fan target speed in rpm
        /// </summary>
        /// <value>
        /// The target speed.
        /// </value>
        public ushort TargetSpeed { get; set; }

        /// <summary>
        /// Returns clone of the object
        /// </summary>
        /// <returns></returns>
        public FanIncomingSettings Clone() =>
            new FanIncomingSettings()
            {
                Index = Index,
                Mode = Mode,
                TargetPower = TargetPower,
                TargetSpeed = TargetSpeed,
                Power = Power,
                Speed = Speed
            };
    }
}
