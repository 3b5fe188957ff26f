/*
 * Models the settings for each fan as a small class hierarchy. A base type holds the fan index,
 * and derived types add a fixed PWM, a fixed speed, a seven-point temperature/power curve, a curve
 * with four safety thresholds, or no payload. Every type overrides Clone, Copy and Equals, so a
 * list holding mixed types can be deep-copied and compared through the base type. The list type
 * keeps entries ordered by fan index when they are added through AddOrUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Module.AsetekCooler.AsetekPro.Settings
{
    /// <summary>
    /// This type carries only the fan index. Derived types add their own payload and override Clone
    /// and Copy, so callers can copy entries without knowing their concrete type.
    /// </summary>
    internal class AsetekCoolerProFanSettingsBase
    {
        public byte Index { get; set; }

        public AsetekCoolerProFanSettingsBase(byte index)
        {
            this.Index = index;
        }

        public virtual AsetekCoolerProFanSettingsBase Clone()
        {
            return new AsetekCoolerProFanSettingsBase(this.Index);
        }

        /// <summary>
        /// This copies only Index. Each override calls it first and then copies its own fields, but
        /// only when the source has its type.
        /// </summary>
        public virtual void Copy(AsetekCoolerProFanSettingsBase source)
        {
            this.Index = source.Index;
        }

        public static bool operator ==(AsetekCoolerProFanSettingsBase a, AsetekCoolerProFanSettingsBase b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // A null left side with a non-null right side gives false. Otherwise the virtual
            // Equals of a decides, so the runtime type of a chooses which fields are compared.
            if ((object)a == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(AsetekCoolerProFanSettingsBase a, AsetekCoolerProFanSettingsBase b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // The as cast accepts any derived instance. Because of that, a plain base object
            // equals a derived one with the same Index when Equals is called on the base object.
            var a = obj as AsetekCoolerProFanSettingsBase;
            if (a == null)
            {
                return false;
            }

            return this.Index == a.Index;
        }

        public override int GetHashCode()
        {
            return this.Index;
        }
    }

    internal class AsetekCoolerProFanFixedPWMSettings : AsetekCoolerProFanSettingsBase
    {
        public byte PWM { get; set; }

        public AsetekCoolerProFanFixedPWMSettings(byte index, byte value)
            : base(index)
        {
            this.PWM = value;
        }

        public override AsetekCoolerProFanSettingsBase Clone()
        {
            return new AsetekCoolerProFanFixedPWMSettings(this.Index, this.PWM);
        }

        public override void Copy(AsetekCoolerProFanSettingsBase source)
        {
            base.Copy(source);

            // If the source is another settings type, only Index is taken and PWM keeps its
            // current value.
            var customSettings = source as AsetekCoolerProFanFixedPWMSettings;
            if (customSettings != null)
            {
                this.PWM = customSettings.PWM;
            }
        }

        public static bool operator ==(AsetekCoolerProFanFixedPWMSettings a, AsetekCoolerProFanFixedPWMSettings b)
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

        public static bool operator !=(AsetekCoolerProFanFixedPWMSettings a, AsetekCoolerProFanFixedPWMSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProFanFixedPWMSettings;
            if (a == null)
            {
                return false;
            }

            return base.Equals(a) && this.PWM == a.PWM;
        }

        public override int GetHashCode()
        {
            // For index 1 and PWM 3 this gives 1 ^ 3 = 2.
            return this.Index ^ this.PWM;
        }
    }

    internal class AsetekCoolerProFanFixedRPMSettings : AsetekCoolerProFanSettingsBase
    {
        public UInt16 Speed { get; set; }

        public AsetekCoolerProFanFixedRPMSettings(byte index, UInt16 value)
            : base(index)
        {
            this.Speed = value;
        }

        public override AsetekCoolerProFanSettingsBase Clone()
        {
            return new AsetekCoolerProFanFixedRPMSettings(this.Index, this.Speed);
        }

        public override void Copy(AsetekCoolerProFanSettingsBase source)
        {
            base.Copy(source);

            // As with the PWM type, a source of another type leaves Speed unchanged.
            var customSettings = source as AsetekCoolerProFanFixedRPMSettings;
            if (customSettings != null)
            {
                this.Speed = customSettings.Speed;
            }
        }

        public static bool operator ==(AsetekCoolerProFanFixedRPMSettings a, AsetekCoolerProFanFixedRPMSettings b)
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

        public static bool operator !=(AsetekCoolerProFanFixedRPMSettings a, AsetekCoolerProFanFixedRPMSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProFanFixedRPMSettings;
            if (a == null)
            {
                return false;
            }

            return base.Equals(a) && this.Speed == a.Speed;
        }

        public override int GetHashCode()
        {
            // All 16 bits of Speed reach the hash. For example, index 2 and speed 1200 give 2 ^
            // 1200 = 1202.
            return this.Index ^ this.Speed;
        }
    }

    internal class AsetekCoolerProFanSettings : AsetekCoolerProFanSettingsBase
    {
        public byte[] Temps { get; set; }
        public byte[] Powers { get; set; }

        public static readonly int DefaultPointsCount = 7;

        public AsetekCoolerProFanSettings(byte index)
            : base(index)
        {
            // Both curves are fixed at seven points here, and Copy never resizes them.
            this.Temps = new byte[DefaultPointsCount];
            this.Powers = new byte[DefaultPointsCount];
        }

        public AsetekCoolerProFanSettings(byte index, byte[] temps, byte[] powers)
            : this(index)
        {
            // The values are copied into the fresh arrays instead of keeping the caller's arrays,
            // so later edits to those arrays do not reach this object.
            this.Copy(temps, powers);
        }

        public override AsetekCoolerProFanSettingsBase Clone()
        {
            // The constructor copies these arrays element by element, so the clone gets its own
            // arrays.
            return new AsetekCoolerProFanSettings(this.Index, this.Temps, this.Powers);
        }

        public override void Copy(AsetekCoolerProFanSettingsBase source)
        {
            base.Copy(source);

            var customSettings = source as AsetekCoolerProFanSettings;
            if (customSettings != null)
            {
                this.Copy(customSettings.Temps, customSettings.Powers);
            }
        }

        public void Copy(byte[] temps, byte[] powers)
        {
            // Only min(lengths) entries are copied. With a seven-point curve and a four-element
            // input, entries 0 to 3 are overwritten and entries 4 to 6 keep their old values. A
            // null array throws here when its Length is read.
            int Count = Math.Min(this.Temps.Length, temps.Length);
            for (int i = 0; i < Count; ++i)
            {
                this.Temps[i] = temps[i];
            }
            Count = Math.Min(this.Powers.Length, powers.Length);
            for (int i = 0; i < Count; ++i)
            {
                this.Powers[i] = powers[i];
            }
        }

        public static bool operator ==(AsetekCoolerProFanSettings a, AsetekCoolerProFanSettings b)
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

        public static bool operator !=(AsetekCoolerProFanSettings a, AsetekCoolerProFanSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProFanSettings;
            if (a == null)
            {
                return false;
            }

            bool res = base.Equals(a);
            // Only the overlapping part of each pair of arrays is compared. Having res in the loop
            // condition stops the loop at the first mismatch.
            int Count = Math.Min(this.Temps.Length, a.Temps.Length);
            for (int i = 0; res && i < Count; ++i)
            {
                res &= this.Temps[i] == a.Temps[i];
            }
            Count = Math.Min(this.Powers.Length, a.Powers.Length);
            for (int i = 0; res && i < Count; ++i)
            {
                res &= this.Powers[i] == a.Powers[i];
            }

            return res;
        }

        public override int GetHashCode()
        {
            int result = this.Index;
            // Aggregate without a seed needs at least one element; the constructors always create
            // seven. Because powers are multiplied by 255, a temperature of 10 and a power of 10
            // give 10 ^ 2550 and do not cancel to 0.
            result ^= this.Temps.Select(x => (int)x).Aggregate((x, y) => x ^ y);
            result ^= this.Powers.Select(x => (int)x * 255).Aggregate((x, y) => x ^ y);
            return result;
        }
    }

    /// <summary>
    /// The safety profile always uses index 0 when built through its parameterless or six-argument
    /// constructor, and Clone keeps the index of the profile it copies.
    /// </summary>
    internal class AsetekCoolerProFanSafetyProfileSettings : AsetekCoolerProFanSettings
    {
        public byte TMax { get; set; }

        public byte TRampStart { get; set; }

        public byte TActivate { get; set; }

        public byte TDeactivate { get; set; }

        public AsetekCoolerProFanSafetyProfileSettings()
            : base(0)
        {
        }

        public AsetekCoolerProFanSafetyProfileSettings(byte index)
            : base(index)
        {
        }

        /// <summary>
        /// The base constructor copies both curves into new seven-element arrays, and then the four
        /// thresholds are set.
        /// </summary>
        public AsetekCoolerProFanSafetyProfileSettings(byte tMax, byte tRampStart, byte tActivate, byte tDeactivate, byte[] temperature, byte[] speed)
            : base(0, temperature, speed)
        {
            this.TMax = tMax;
            this.TRampStart = tRampStart;
            this.TActivate = tActivate;
            this.TDeactivate = tDeactivate;
        }

        public override AsetekCoolerProFanSettingsBase Clone()
        {
            var clone = new AsetekCoolerProFanSafetyProfileSettings(this.TMax, this.TRampStart, this.TActivate, this.TDeactivate, this.Temps, this.Powers);
            clone.Index = this.Index;
            return clone;
        }

        /// <summary>
        /// This is an overload, not an override, so it runs only when the argument's static type is
        /// the safety profile. Through an AsetekCoolerProFanSettingsBase reference the inherited
        /// override runs instead, and the four thresholds stay unchanged.
        /// </summary>
        public void Copy(AsetekCoolerProFanSafetyProfileSettings source)
        {
            // This resolves to the inherited override, which copies Index and both curves.
            base.Copy(source);

            this.TMax = source.TMax;
            this.TRampStart = source.TRampStart;
            this.TActivate = source.TActivate;
            this.TDeactivate = source.TDeactivate;
        }

        public static bool operator ==(AsetekCoolerProFanSafetyProfileSettings a, AsetekCoolerProFanSafetyProfileSettings b)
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

        public static bool operator !=(AsetekCoolerProFanSafetyProfileSettings a, AsetekCoolerProFanSafetyProfileSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProFanSafetyProfileSettings;
            if (a == null)
            {
                return false;
            }

            // base.Equals first checks Index and the overlapping curve points, and then the
            // thresholds are compared.
            return base.Equals(a) &&
                   TMax == a.TMax &&
                   TRampStart == a.TRampStart &&
                   TActivate == a.TActivate &&
                   TDeactivate == a.TDeactivate;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode() ^
                   this.TMax ^
                   this.TRampStart ^
                   this.TActivate ^
                   this.TDeactivate;
        }
    }

    /// <summary>
    /// An ordered list of per-fan settings of mixed types. AddOrUpdate keeps at most one entry per
    /// Index as long as every addition goes through it.
    /// </summary>
    internal class AsetekCoolerProFanSettingsList : List<AsetekCoolerProFanSettingsBase>
    {
        public void AddOrUpdate(AsetekCoolerProFanSettingsBase settings)
        {
            // The existing entry for this Index is removed before the new one goes in, so an
            // update replaces the entry instead of duplicating it.
            AsetekCoolerProFanSettingsBase existSettings = this.FirstOrDefault(i => i.Index == settings.Index);
            if (existSettings != null)
            {
                this.Remove(existSettings);
            }
            // The position follows Index when the list is long enough. With entries for fans 0, 1
            // and 2, updating fan 1 removes it (count becomes 2) and reinserts it at position 1.
            // Adding index 5 to a two-entry list appends it at position 2, so position and Index
            // can differ.
            if (settings.Index < this.Count)
            {
                this.Insert((int)settings.Index, settings);
            }
            else
            {
                this.Add(settings);
            }
        }

        public static bool operator ==(AsetekCoolerProFanSettingsList a, AsetekCoolerProFanSettingsList b)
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

        public static bool operator !=(AsetekCoolerProFanSettingsList a, AsetekCoolerProFanSettingsList b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProFanSettingsList;
            if (a == null)
            {
                return false;
            }

            // Order matters here: entries are compared pairwise by position, each with its own
            // type's Equals.
            bool res = this.Count == a.Count;
            for (int i = 0; res && i < this.Count; ++i)
            {
                res &= this[i].Equals(a[i]);
            }

            return res;
        }

        public override int GetHashCode()
        {
            int res = 0;
            // The hash XORs the entry hashes, so order does not change it even though order
            // changes Equals. An empty list hashes to 0.
            foreach (var settings in this)
            {
                res ^= settings.GetHashCode();
            }
            return res;
        }
    }

    internal class AsetekCoolerProFanZeroRpmSettings : AsetekCoolerProFanSettingsBase
    {
        public AsetekCoolerProFanZeroRpmSettings(byte index)
            : base(index)
        {
        }

        public override AsetekCoolerProFanSettingsBase Clone()
        {
            return new AsetekCoolerProFanZeroRpmSettings(this.Index);
        }

        public static bool operator ==(AsetekCoolerProFanZeroRpmSettings a, AsetekCoolerProFanZeroRpmSettings b)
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

        public static bool operator !=(AsetekCoolerProFanZeroRpmSettings a, AsetekCoolerProFanZeroRpmSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProFanZeroRpmSettings;
            if (a == null)
            {
                return false;
            }

            // The as cast above rejects sibling types, and then only Index is compared.
            return base.Equals(a);
        }

        public override int GetHashCode()
        {
            // Index 0 gives 0x7FFFFF and index 1 gives 0xFFFFFE, so this differs from the
            // index-only hash of the base type.
            return (this.Index + 1) * 0x7FFFFF;
        }
    }
}
