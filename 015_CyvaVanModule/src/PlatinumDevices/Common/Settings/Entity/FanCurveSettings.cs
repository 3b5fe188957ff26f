/*
 * Holds one fan's curve as two seven-slot byte arrays, temperatures and powers, tagged with a fan
 * index. Every other constructor sizes both arrays through the index-only constructor and then
 * fills them through Copy. The source can be a default curve, a cooler profile's set points or raw
 * arrays. Clone returns an instance with its own arrays.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings.Entity {
    using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
    using CyvaVan.Module.PlatinumDevices.Common.Enums;
    using CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves;
    using System;
    using System.Linq;

    internal class FanCurveSettings {

        #region Public Properties

        public static readonly int DefaultPointsCount = 7;

        #endregion

        #region Public Properties

        public FanIndexType Index { get; set; }

        public Byte[] Temps { get; set; }

        public Byte[] Powers { get; set; }

        #endregion

        #region Public Methods

        public FanCurveSettings(FanIndexType index) {
            Index = index;
            Temps = new Byte[DefaultPointsCount];
            Powers = new Byte[DefaultPointsCount];
        }

        public FanCurveSettings(FanIndexType index, DefaultCurve curve) : this(index, curve.Temps, curve.Powers) { }

        /// <summary>
        /// Each fan value is narrowed to Byte by the cast before copying, while temperatures are
        /// passed through as given.
        /// </summary>
        public FanCurveSettings(FanIndexType index, CoolerFanProfile.SetPoints points)
            : this(index, points.Temp, points.Fan.Select(item => (Byte)item).ToArray()) { }

        public FanCurveSettings(FanIndexType index, Byte[] temps, Byte[] powers)
                        : this(index) {
            this.Copy(temps, powers);
        }

        public void Copy(FanCurveSettings source) {
            this.Copy(source.Temps, source.Powers);
        }

        /// <summary>
        /// Writes into the existing arrays up to the shorter length of each pair. For example, five
        /// temperatures fill slots 0 to 4 and leave 5 and 6 unchanged, while nine temperatures fill
        /// all seven slots and the last two are ignored.
        /// </summary>
        public void Copy(Byte[] temps, Byte[] powers) {
            var tl = Math.Min(this.Temps.Length, temps.Length);
            for (var i = 0; i < tl; i++) {
                this.Temps[i] = temps[i];
            }

            var pl = Math.Min(this.Powers.Length, powers.Length);
            for (var i = 0; i < pl; i++) {
                this.Powers[i] = powers[i];
            }
        }

        /// <summary>
        /// Copies exactly DefaultPointsCount points, so both arrays of this instance must hold at
        /// least that many.
        /// </summary>
        public FanCurveSettings Clone() {
            var result = new FanCurveSettings(this.Index);

            for (var i = 0; i < DefaultPointsCount; i++) {
                result.Temps[i] = this.Temps[i];
                result.Powers[i] = this.Powers[i];
            }

            return result;
        }

        #endregion

    }
}
