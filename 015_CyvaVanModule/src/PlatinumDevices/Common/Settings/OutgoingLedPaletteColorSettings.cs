/*
 * Holds an outgoing LED palette as a list of RGB colors; the second constructor adds count copies
 * of one color, so a count of zero leaves it empty.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    using CyvaVan.Common.Shared.Settings;
    using System;
    using System.Collections.Generic;

    internal class OutgoingLedPaletteColorSettings {

        #region Public Properties

        public List<RgbColor> Colors { get; private set; }

        #endregion

        #region Public Methods

        public OutgoingLedPaletteColorSettings() {
            Colors = new List<RgbColor>();
        }

        public OutgoingLedPaletteColorSettings(RgbColor color, Byte count) {
            Colors = new List<RgbColor>();

            for (var i = 0; i < count; i++) {
                Colors.Add(color);
            }
        }

        #endregion

    }
}
