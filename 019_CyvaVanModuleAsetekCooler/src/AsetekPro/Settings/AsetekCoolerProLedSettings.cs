/*
 * Keeps one LED configuration: a mode, an on/off flag, a period byte, an ordered list of colors
 * and the temperature-driven color settings. Clone makes an independent copy, including a fresh
 * color list and cloned temperature settings, and Equals compares every field, so a snapshot can
 * be checked against the live object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.Shared.Settings;

namespace CyvaVan.Module.AsetekCooler.AsetekPro.Settings
{
    internal class AsetekCoolerProLedSettings
    {
        public AsetekCoolerProCommand LedMode { get; set; }

        public bool Enabled { get; set; }

        public byte Period { get; set; }

        public List<RgbColor> Colors { get; set; }

        public AsetekCoolerProLedTempSettings TempSettings { get; set; }

        public AsetekCoolerProLedSettings()
        {
            this.Colors = new List<RgbColor>();
            this.TempSettings = new AsetekCoolerProLedTempSettings();
        }

        public AsetekCoolerProLedSettings Clone()
        {
            var settings = new AsetekCoolerProLedSettings();
            settings.LedMode = this.LedMode;
            settings.Enabled = this.Enabled;
            settings.Period = this.Period;
            // A new list receives the source's elements, so adding or clearing colors on either
            // object later does not affect the other.
            settings.Colors.AddRange(this.Colors);
            // The temperature settings are cloned rather than shared.
            settings.TempSettings = this.TempSettings.Clone();
            return settings;
        }

        /// <summary>
        /// This replaces the whole color list; a null argument leaves it empty.
        /// </summary>
        public void AddColors(RgbColor[] colors)
        {
            this.Colors.Clear();
            if (colors != null)
            {
                this.Colors.AddRange(colors);
            }
        }

        public static bool operator ==(AsetekCoolerProLedSettings a, AsetekCoolerProLedSettings b)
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

        public static bool operator !=(AsetekCoolerProLedSettings a, AsetekCoolerProLedSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProLedSettings;
            if (a == null)
            {
                return false;
            }

            bool res = LedMode == a.LedMode &&
                   Enabled == a.Enabled &&
                   Period == a.Period &&
                   LedMode == a.LedMode &&
                   TempSettings.Equals(a.TempSettings);
            // Colors must match in count and in order.
            res &= this.Colors.Count == a.Colors.Count;
            for (int i = 0; res && i < this.Colors.Count; ++i)
            {
                res &= this.Colors[i].Equals(a.Colors[i]);
            }
            return res;
        }

        public override int GetHashCode()
        {
            // The seed of 0 lets an empty color list hash without throwing. The XOR ignores the
            // order of the colors, unlike Equals.
            int result = this.Colors.Select(x => x.GetHashCode()).Aggregate(0, (x, y) => x ^ y);
            result ^= (byte)this.LedMode ^ (this.Enabled ? 1 : 0) ^ Period ^ this.TempSettings.GetHashCode();
            return result;
        }
    }
}
