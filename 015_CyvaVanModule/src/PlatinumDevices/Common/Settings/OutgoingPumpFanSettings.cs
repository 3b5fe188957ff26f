/*
 * Holds the pump and fan settings that an outgoing cooling packet is built from, and compares two
 * such sets. The constructor fills defaults from the settings type. Clone copies the fan, curve
 * and safety-profile entries into a new instance of a chosen type. Equals compares by position:
 * list sizes always, fan modes only in CurveAndMode, and curve temperatures and powers byte by
 * byte, with pump settings playing no part.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using System.Linq;

namespace CyvaVan.Module.PlatinumDevices.Common.Settings
{
    /// <summary>
    /// Cooling settings for making outgoing packet.
    /// </summary>
    internal class OutgoingPumpFanSettings
    {
        public OutgoingSettingsType Type { get; set; }

        private byte _coundownTimer;
        public byte CountdownTimer
        {
            get
            {
                return _coundownTimer;
            }
            set
            {
                _coundownTimer = value;
            }
        }

        public PumpMode PumpMode { get; set; }

        public float PumpExternalTemperature { get; set; }

        public List<FanOutgoingSettings> FanSettings { get; private set; }

        public List<FanCurveSettings> FanCurveSettings { get; set; }

        public SafetyProfileSettings FanSafetyProfileSettings { get; set; }

        public bool StoreInEEPROM { get; set; }

        public OutgoingPumpFanSettings(OutgoingSettingsType type)
        {
            this.Type = type;

            // Only a type equal to StoreInEEPROM sets this; a type that combines it with other
            // values compares unequal here.
            StoreInEEPROM = (type == OutgoingSettingsType.StoreInEEPROM);

            CountdownTimer = PlatinumCoolerDefinition.DefaultCountdownTimer;

            this.FanSettings = new List<FanOutgoingSettings>();

            this.FanCurveSettings = new List<FanCurveSettings>();

            this.PumpMode = PumpMode.NotSet;

            this.FanSafetyProfileSettings = new SafetyProfileSettings();
        }

        /// <summary>
        /// Gets value indicating if any member of the settings has a custom curve.
        /// </summary>
        public bool HaveCustomCurve
        { 
            get
            {
                // True only when Type passes BitwiseEquals against Fan, at least one curve exists,
                // and at least one fan uses one of the four Default modes listed; any other
                // combination gives false.
                if (this.Type.BitwiseEquals(OutgoingSettingsType.Fan))
                {
                    if (this.FanCurveSettings.Count > 0)
                    {
                        return this.FanSettings.Any(f => f.Mode == FanMode.DefaultUsingInternalTemp 
                            || f.Mode == FanMode.DefaultUsingExternalTemp
                            || f.Mode == FanMode.DefaultCPUGPUInternalTemp
                            || f.Mode == FanMode.DefaultCPUGPUExternalTemp); // on purpose
                    }
                }

                return false;
            }
        }

        public OutgoingPumpFanSettings Clone(OutgoingSettingsType type)
        {
            // The new type sets the clone's Type, but StoreInEEPROM is copied from the source
            // afterwards and overrides what the constructor derived. Example: cloning
            // EEPROM-stored settings as Fan gives Type Fan with StoreInEEPROM true.
            var result = new OutgoingPumpFanSettings(type);
            result.CountdownTimer = this.CountdownTimer;
            result.PumpMode = this.PumpMode;
            
            foreach (var item in this.FanSettings)
            {
                result.FanSettings.Add(item.Clone());
            }

            foreach (var item in this.FanCurveSettings)
            {
                result.FanCurveSettings.Add(item.Clone());
            }

            result.FanSafetyProfileSettings = this.FanSafetyProfileSettings.Clone();

            result.StoreInEEPROM = StoreInEEPROM;

            return result;
        }

        /// <summary>
        /// An overload that takes a comparison mode, not an override of object.Equals; null or a
        /// different type gives false.
        /// </summary>
        public bool Equals(object obj, CoolingSettingsComparisonMode mode)
        {
            if (obj == null || (obj is OutgoingPumpFanSettings) == false)
                return false;
            else
                return EqualsTo(obj as OutgoingPumpFanSettings, mode);
        }

        private bool EqualsTo(OutgoingPumpFanSettings obj, CoolingSettingsComparisonMode mode)
        {
            // we do not take into account pump - device doesent allow do custom pump settings

            var r = (this.FanSettings.Count == obj.FanSettings.Count) && (this.FanCurveSettings.Count == obj.FanCurveSettings.Count);
            
            // in safety mode we do not compare mode (do fan need have mode set in safety mode)
            if (mode == CoolingSettingsComparisonMode.CurveAndMode)
            {
                // Fans are compared by index, so the same fans in another order do not match.
                // Example: modes [A, B] against [B, A] give false; Math.Min only keeps the index
                // in range, because unequal counts already made r false.
                for (int i = 0; i < Math.Min(this.FanSettings.Count, obj.FanSettings.Count); i++)
                {
                    r &= (this.FanSettings[i].Mode == obj.FanSettings[i].Mode);
                }               
            }            

            // Curves are compared in every mode, by position, with temperatures and powers checked
            // separately.
            for (int i = 0; i < Math.Min(this.FanCurveSettings.Count, obj.FanCurveSettings.Count); i++)
            {
                r &= CurveEquals(this.FanCurveSettings[i].Temps, obj.FanCurveSettings[i].Temps);
                r &= CurveEquals(this.FanCurveSettings[i].Powers, obj.FanCurveSettings[i].Powers);
            }
            return r;
        }

        /// <summary>
        /// Two null arrays match and one null array does not; otherwise the lengths and then every
        /// byte must match. Example: {30, 50} against {30, 55} gives false.
        /// </summary>
        private bool CurveEquals(byte[] first, byte[] second)
        {
            if (first == null && second == null)
                return true;
            if (first == null || second == null)
                return false;
            if (first.Length != second.Length)
                return false;

            bool result = true;
            for (int i = 0; i < first.Length; i++)
            {
                result &= first[i] == second[i];
            }
            return result;
        }
    }
}
