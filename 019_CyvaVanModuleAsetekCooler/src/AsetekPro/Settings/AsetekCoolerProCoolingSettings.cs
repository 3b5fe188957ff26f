/*
 * Keeps one cooling configuration: a pump mode, an ordered list of per-fan settings and a fan
 * safety profile. Clone and Copy make deep copies of it, and Equals and GetHashCode compare it by
 * value, so two snapshots can be compared to find changes.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;

namespace CyvaVan.Module.AsetekCooler.AsetekPro.Settings
{
    internal class AsetekCoolerProCoolingSettings
    {
        public AsetekCoolerProCoolingSettings()
        {
            this.FanSettings = new AsetekCoolerProFanSettingsList();
            this.FanSafetyProfile = new AsetekCoolerProFanSafetyProfileSettings();
        }

        public AsetekCoolerProPumpMode PumpMode { get; set; }

        public AsetekCoolerProFanSettingsList FanSettings;

        public AsetekCoolerProFanSafetyProfileSettings FanSafetyProfile;

        public AsetekCoolerProCoolingSettings Clone()
        {
            AsetekCoolerProCoolingSettings settings = new AsetekCoolerProCoolingSettings();
            // The constructor has already created an empty list and an empty profile, so Copy only
            // has to fill them.
            settings.Copy(this);
            return settings;
        }

        public void Copy(AsetekCoolerProCoolingSettings source)
        {
            this.PumpMode = source.PumpMode;
            // Clearing the list first means no entry from the previous state survives. Each source
            // entry is cloned, so the two lists never share a settings object.
            this.FanSettings.Clear();
            foreach (AsetekCoolerProFanSettingsBase fanSettings in source.FanSettings)
            {
                this.FanSettings.Add(fanSettings.Clone());
            }
            // Both operands are typed as the safety profile, so this call uses the overload that
            // also copies the four threshold bytes. It copies into the existing profile object and
            // does not replace it.
            this.FanSafetyProfile.Copy(source.FanSafetyProfile);
        }

        public static bool operator ==(AsetekCoolerProCoolingSettings a, AsetekCoolerProCoolingSettings b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }

            // This line runs only when the references differ, so a null a means b is not null and
            // the result is false.
            if ((object)a == null)
            {
                return false;
            }

            return a.Equals(b);
        }

        public static bool operator !=(AsetekCoolerProCoolingSettings a, AsetekCoolerProCoolingSettings b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            var a = obj as AsetekCoolerProCoolingSettings;
            if (a == null)
            {
                return false;
            }

            return this.PumpMode == a.PumpMode &&
                   this.FanSettings.Equals(a.FanSettings) &&
                   this.FanSafetyProfile.Equals(a.FanSafetyProfile);
        }

        public override int GetHashCode()
        {
            return (int)this.PumpMode ^
                   this.FanSettings.GetHashCode() ^
                   this.FanSafetyProfile.GetHashCode();
        }
    }
}
