/*
 * Carries one direct lighting command made of an effect type, speed and brightness, plus a color
 * list that the constructor creates empty so callers can add to it without a null check.
 */
namespace CyvaVan.Module.PlatinumDevices.Common.Settings {
    using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
    using CyvaVan.Common.Shared.Settings;
    using System;
    using System.Collections.Generic;

    internal class OutgoingDirectLightSettings {

        #region Public Properties

        public PlatinumDeviceLedEffectType EffectType { get; set; }

        public PlatinumDeviceLedEffectSpeed Speed { get; set; }

        public List<RgbColor> Colors { get; set; }

        public Byte Brightness { get; set; }

        #endregion

        #region Public Methods

        public OutgoingDirectLightSettings() {
            Colors = new List<RgbColor>();
        }

        #endregion

    }
}
