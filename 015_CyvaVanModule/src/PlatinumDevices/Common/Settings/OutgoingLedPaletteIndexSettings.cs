/*
 * Holds the palette indexes sent with an LED command. The list can be built empty, from an array,
 * as count copies of one value, or as a run of consecutive values.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    using System;
    using System.Collections.Generic;

    internal class OutgoingLedPaletteIndexSettings {

        #region Public Properties

        public List<Byte> Indexes { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fills from, from+1 ... from+count-1. For example, from=3 and count=4 gives 3,4,5,6. If
        /// from+count is over 255, the values past 255 wrap back to 0.
        /// </summary>
        public static OutgoingLedPaletteIndexSettings CreateIncrementalFilling(Byte from, Byte count) {
            var result = new OutgoingLedPaletteIndexSettings();
            // The counter is an int so it can pass 255 and end the loop; a byte counter would wrap
            // to 0 and never reach from + count.
            for (int i = from; i < from + count; i++) {
                result.Indexes.Add((Byte)i);
            }
            return result;
        }

        public OutgoingLedPaletteIndexSettings() {
            Indexes = new List<Byte>();
        }

        public OutgoingLedPaletteIndexSettings(Byte[] array)
            : this() {
            this.Indexes.AddRange(array);
        }

        public OutgoingLedPaletteIndexSettings(Byte value, Byte count)
            : this() {
            for (Byte i = 0; i < count; i++) {
                this.Indexes.Add(value);
            }
        }

        #endregion

    }
}
