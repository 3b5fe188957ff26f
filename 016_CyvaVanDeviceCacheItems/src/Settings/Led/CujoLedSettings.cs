using CyvaVan.DeviceCache.Items.Settings.Led.Enums;
using System;
using System.Collections.Generic;

namespace CyvaVan.DeviceCache.Items.Settings.Led
{
    /// <summary>
    /// Platinum LED settings that add a device-specific default mode on top of the shared effects.
    /// </summary>
    [Serializable]
    public class CujoLedSettings : BasePlatinumLedSettings
    {
        public CujoLedSettings()
        {
        }

        #region Loading Fill

        /// <summary>
        /// Sets all the values to a default value for that particular class.
        /// </summary>
        /// <returns>True if the values were saved; false otherwise</returns>
        public override bool FillDefault()
        {
            // Only the mode is set; brightness, colours and temperatures keep their existing
            // values.
            EffectType = PlatinumLedMode.CujoDefault;
            return true;
        }
        #endregion

        #region Error Checking

        /// <summary>
        /// Here we will do any error checking to throw any invalid exceptions
        /// </summary>
        /// <returns>True if the values were valid; false otherwise</returns>
        public override bool Verify()
        {
            // The default mode is always valid and needs no colours; any other mode uses the
            // shared rules.
            return EffectType == PlatinumLedMode.CujoDefault || base.Verify();
        }

        #endregion

        /// <summary>
        /// Gets the alert settings.
        /// </summary>
        /// <param name="color">color HTML string.</param>
        /// <returns> The default setting. </returns>
        internal override BaseSettings GetAlertSettings(string color)
        {
            // A static single colour at full brightness fits the shared rule that StaticColor
            // needs at least one colour, so the alert passes Verify.
            return new CujoLedSettings
            {
                EffectType = PlatinumLedMode.StaticColor,
                Colors = new List<string> { color },
                Brightness = 100
            };
        }
    }
}
