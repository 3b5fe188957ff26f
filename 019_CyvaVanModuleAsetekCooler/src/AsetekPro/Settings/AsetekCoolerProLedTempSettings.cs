/*
 * Holds a temperature curve for LED color: three temperature points, each paired with an RgbColor.
 * The constructors and Copy copy values into fixed three-element arrays, Clone goes through the
 * same path, and Equals compares both arrays element by element.
 */
using System;
using System.Linq;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.AsetekCooler.AsetekPro.Settings
{
    internal class AsetekCoolerProLedTempSettings
    {
        public float[] Temps { get; set; }

        public RgbColor[] Intensity { get; set; }

        public static readonly int DefaultPointsCount = 3;

        public AsetekCoolerProLedTempSettings()
        {
            this.Temps = new float[DefaultPointsCount];
            // Both arrays have exactly three entries after construction.
            this.Intensity = new RgbColor[DefaultPointsCount];
        }

        public AsetekCoolerProLedTempSettings(float[] temps, RgbColor[] intensity) : this()
        {
            this.Copy(temps, intensity);
        }

        public void Copy(float[] temps, RgbColor[] intensity)
        {
            // Only min(lengths) entries are copied, so a longer input is cut to three entries and
            // a shorter one leaves the rest unchanged. A null array throws when its Length is
            // read.
            int Count = Math.Min(this.Temps.Length, temps.Length);
            for (int i = 0; i < Count; ++i)
            {
                Temps[i] = temps[i];
            }

            Count = Math.Min(this.Intensity.Length, intensity.Length);
            for (int i = 0; i < Count; ++i)
            {
                this.Intensity[i] = intensity[i];
            }
        }

        public AsetekCoolerProLedTempSettings Clone()
        {
            // The constructor copies into new arrays, so the clone does not share arrays with this
            // object.
            return new AsetekCoolerProLedTempSettings(this.Temps, this.Intensity);
        }

        public static bool operator ==(AsetekCoolerProLedTempSettings a, AsetekCoolerProLedTempSettings b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            if ((object)a == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(AsetekCoolerProLedTempSettings a, AsetekCoolerProLedTempSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProLedTempSettings;
            if (a == null)
            {
                return false;
            }

            // Unlike the fan curves, these arrays must match in length exactly. Temperatures are
            // compared with float ==.
            bool res = this.Temps.Length == a.Temps.Length;
            for (int i = 0; res && i < this.Temps.Length; ++i)
            {
                res &= this.Temps[i] == a.Temps[i];
            }
            res &= this.Intensity.Length == a.Intensity.Length;
            for (int i = 0; res && i < this.Intensity.Length; ++i)
            {
                res &= this.Intensity[i].Equals(a.Intensity[i]);
            }
            return res;
        }

        public override int GetHashCode()
        {
            // The (int) cast truncates, so 25.4 and 25.9 add the same value to the hash. Aggregate
            // without a seed needs at least one element, which the constructors provide.
            int result = this.Temps.Select(x => (int)x).Aggregate((x, y) => x ^ y);
            result ^= this.Intensity.Select(x => x.GetHashCode()).Aggregate((x, y) => x ^ y);
            return result;
        }
    }
}
