/*
 * Holds a flag plus lists of signed temperatures and colors. Only the Boolean constructor creates
 * the lists; the parameterless one leaves them null, and their setters are private.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    using CyvaVan.Common.Shared.Settings;
    using System;
    using System.Collections.Generic;

    internal class OutgoingLedTemperatureSettings {
        public Boolean Enabled { get; set; }

        public List<SByte> Temps { get; private set; }

        public List<RgbColor> Colors { get; private set; }

        public OutgoingLedTemperatureSettings() { }

        public OutgoingLedTemperatureSettings(Boolean enabled) : this() {
            this.Enabled = enabled;
            this.Temps = new List<SByte>();
            this.Colors = new List<RgbColor>();
        }
    }
}
