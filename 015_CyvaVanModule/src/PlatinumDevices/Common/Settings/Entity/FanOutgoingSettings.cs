using CyvaVan.Common.Shared.Extensions;
using System;

namespace CyvaVan.Module.PlatinumDevices.Common.Settings.Entity
{
    /// <summary>
    /// Fan settings which is written to device
    /// </summary>
    /// <seealso cref="CyvaVan.Module.PlatinumDevices.Common.Settings.Entity.FanBaseSettings" />
    internal class FanOutgoingSettings : FanBaseSettings
    {
        /// <summary>
        /// External temperature for custom fan profile in degrees Celcium
        /// </summary>
        /// <value>
        /// The external temperature.
        /// </value>
        public float ExternalTemperature { get; set; }

        /// <summary>
        /// Returns clone of the object
        /// </summary>
        /// <returns></returns>
        public FanOutgoingSettings Clone() => 
            new FanOutgoingSettings() { 
                Index = Index,
                Mode = Mode,
                Power = Power,
                Speed = Speed,
                ExternalTemperature = ExternalTemperature
            };
    }
}
