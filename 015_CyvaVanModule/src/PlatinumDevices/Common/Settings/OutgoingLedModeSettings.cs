/*
 * Describes the mode part of an outgoing LED command and gives it value equality. The constructor
 * starts both random color indexes at the disabled value, so IsRandom stays false until a caller
 * sets either index to MaxRandomColorIndex or below. Equals compares three things: brightness, the
 * two random indexes masked to their low seven bits, and the cycles whose mode is set. Cycle rates
 * only need to match within ten percent.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
    using CyvaVan.Module.PlatinumDevices.Common.Enums;
    using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class OutgoingLedModeSettings {

        public const int MaxRandomColorIndex = 79;

        public const int DisabledRandomColorIndex = 127;

        #region Public Properties

        public PlatinumDeviceLedEffectType EffectType { get; set; }

        public Byte Brightness { get; set; }

        public List<LedCycleSettings> Cycles { get; private set; }

        public OutgoingLedTemperatureSettings TemperatureSettings { get; set; }

        public Byte RandomColorIndex0 { get; set; }

        public Byte RandomColorIndex1 { get; set; }

        /// <summary>
        /// True when at least one index is 79 or less: 79 and 127 give true, while 80 and 127 give
        /// false.
        /// </summary>
        public Boolean IsRandom { get { return this.RandomColorIndex0 <= MaxRandomColorIndex || this.RandomColorIndex1 <= MaxRandomColorIndex; } }

        #endregion

        #region Public Methods

        public OutgoingLedModeSettings(Byte brightness) {
            Cycles = new List<LedCycleSettings>();
            this.Brightness = brightness;
            this.RandomColorIndex0 = this.RandomColorIndex1 = DisabledRandomColorIndex;
        }

        #endregion

        #region Overridden Methods

        override public Boolean Equals(Object obj) {
            // Requires the exact same runtime type, so a derived instance never equals a base one,
            // and null returns false before the cast.
            if (obj == null || this.GetType() != obj.GetType()) {
                return false;
            }
            return this.EqualsTo(obj as OutgoingLedModeSettings);
        }

        #endregion

        #region Private Methods

        private Boolean EqualsTo(OutgoingLedModeSettings obj) {
            // Masking with 127 keeps the low seven bits, so indexes that differ only in the top
            // bit count as equal; for example 133 and 5 both mask to 5.
            return this.Brightness == obj.Brightness &&
                (RandomColorIndex0 & DisabledRandomColorIndex) == (obj.RandomColorIndex0 & DisabledRandomColorIndex) &&
                (RandomColorIndex1 & DisabledRandomColorIndex) == (obj.RandomColorIndex1 & DisabledRandomColorIndex) &&
                this.CyclesSettingsEquals(this.Cycles, obj.Cycles);
        }

        private Boolean TemperatureSettingsEquals(OutgoingLedTemperatureSettings first, OutgoingLedTemperatureSettings second) {
            if (first == null && second == null) {
                return true;
            }
            if (first == null || second == null) {
                return false;
            }
            if (first.Temps.Count != second.Temps.Count ||
                first.Colors.Count != second.Colors.Count) {
                return false;
            }
            var equals = true;
            for (var i = 0; i < first.Temps.Count; i++) {
                equals &= first.Temps[i] == second.Temps[i];
            }
            for (var i = 0; i < first.Colors.Count; i++) {
                equals &= first.Colors[i].Equals(second.Colors[i]);
            }
            return equals;
        }

        private Boolean CyclesSettingsEquals(List<LedCycleSettings> first, List<LedCycleSettings> second) {
            if (first == null && second == null) {
                return true;
            }
            if (first == null || second == null) {
                return false;
            }
            var equals = true;
            // Cycles with mode NotSet are dropped first, so the remaining cycles are paired by
            // their position among active cycles only.
            var firstSettings = first.Where(c => c.Mode != LedCycleMode.NotSet).ToList();
            var secondSettings = second.Where(c => c.Mode != LedCycleMode.NotSet).ToList();
            // Only the first min(count) active pairs are compared, so extra cycles in the longer
            // list do not change the result. The rate test divides by the first rate: 1000 and
            // 1090 give 0.09 and pass, while 1000 and 1100 give 0.1 and fail. A first rate of zero
            // gives NaN or infinity, which fails.
            for (var i = Math.Min(firstSettings.Count, secondSettings.Count); i-- > 0;) {
                equals &=
                    firstSettings[i].Mode == secondSettings[i].Mode &&
                    //using 10% eps
                    ((Double)Math.Abs(firstSettings[i].Rate - secondSettings[i].Rate) / firstSettings[i].Rate) < 0.1 &&
                    firstSettings[i].FirstIndex == secondSettings[i].FirstIndex &&
                    firstSettings[i].LastIndex == secondSettings[i].LastIndex;
            }
            return equals;
        }

        #endregion
    }
}
