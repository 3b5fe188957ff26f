/*
 * Bundles the three parts of one outgoing LED command: mode, palette colors and palette indexes.
 * ColorWarpEffect.GetSettings fills all three together.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    internal class OutgoingLedSettings {

        #region Public Properties

        public OutgoingLedModeSettings ModeSettings { get; set; }

        public OutgoingLedPaletteColorSettings PaletteSettings { get; set; }

        public OutgoingLedPaletteIndexSettings IndexSettings { get; set; }

        #endregion

    }
}
