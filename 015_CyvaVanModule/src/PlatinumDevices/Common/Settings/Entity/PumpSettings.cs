/*
 * Holds one pump's mode, target and current power and speed, and temperature, with the mode
 * starting at NotSet.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings.Entity {
    using CyvaVan.Module.PlatinumDevices.Common.Enums;
    using System;

    internal class PumpSettings {

        #region Public Properties

        public PumpIndexType Index { get; set; }

        public PumpMode Mode { get; set; }

        public Byte TargetPower { get; set; }

        public UInt16 TargetSpeed { get; set; }

        public Byte Power { get; set; }

        public UInt16 Speed { get; set; }

        public float Temperature { get; set; }

        #endregion

        #region Public Methods

        public PumpSettings() {
            Mode = PumpMode.NotSet;
        }

        /// <summary>
        /// Copies every field except Temperature, which the clone always sets to zero instead of
        /// carrying over the last reading.
        /// </summary>
        public PumpSettings Clone() {
            return new PumpSettings {
                Index = Index,
                Mode = Mode,
                TargetPower = TargetPower,
                TargetSpeed = TargetSpeed,
                Power = Power,
                Speed = Speed,
                Temperature = 0,
            };
        }

        #endregion

    }
}
