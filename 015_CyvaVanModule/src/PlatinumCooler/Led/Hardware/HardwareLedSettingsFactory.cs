/*
 * Builds the outgoing LED settings for a cooler from user preferences in three ordered steps.
 * CreateSettings first fills in two random colors when random color mode lacks them,
 * GetEffectSettings then picks the per-effect builder for the requested effect type, and
 * DisableTail finally pads the result so that LEDs past the configured ones point at one extra
 * palette entry. The order matters: the effect builders read the colors written in the first step,
 * and DisableTail reads the palette, index list and random color indexes that the builder
 * produced.
 */
using System;
using System.Linq;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.PlatinumDevices.Common;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects;

namespace CyvaVan.Module.PlatinumCooler.Led.Hardware
{
    using PlatinumDevices = CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

    /// <summary>
    /// Generates settings using specific led settings for cooler.
    /// </summary>
    class HardwareLedSettingsFactory : ILedSettingsFactory
    {
        #region Public Members

        /// <summary>
        /// Generets led settings for specified preferences.
        /// </summary>
        /// <param name="preferences">Led preferences to generate create led settings for.</param>
        /// <param name="effectType">Indicates which led effect is in use, not important due to multiple ways to determine led effect type.</param>
        /// <returns>Led settings.</returns>
        public OutgoingLedSettings CreateSettings(PlatinumDeviceLedPreferences preferences, PlatinumDevices.PlatinumDeviceLedEffectType effectType)
        {
            OutgoingLedSettings settings = null;

            #region random color mode check

            // Random mode needs at least two colors. The new pair is written back into the
            // caller's preferences object, so later calls with the same object already find two
            // colors and reuse them instead of drawing new ones.
            if (preferences.ColorMode == PlatinumDevices.PlatinumDeviceLedColorMode.Random)
            {
                // generate new colors if not available for current led effect
                if (preferences.Colors == null || preferences.Colors.Length < 2)
                {
                    preferences.Colors = new RgbColor[] { RgbColorRandomizer.Next(), RgbColorRandomizer.Next() };
                }
            }

            #endregion

            // The effectType argument, not preferences.EffectType, chooses which builder runs.
            settings = GetEffectSettings(preferences, effectType);

            // DisableTail dereferences PaletteSettings, IndexSettings and ModeSettings, so every
            // builder reached through the switch must return settings with all three set.
            DisableTail(settings);

            return settings;
        }

        /// <summary>
        /// Returns led setting for the specified effect type and user preferences.
        /// </summary>
        /// <param name="preferences">User preferences.</param>
        /// <param name="effectType">Led effect type.</param>
        /// <returns>Led setting for the specified effect type and user preferences.</returns>
        protected virtual OutgoingLedSettings GetEffectSettings(PlatinumDeviceLedPreferences preferences, PlatinumDevices.PlatinumDeviceLedEffectType effectType)
        {
            OutgoingLedSettings settings;

            // The method is virtual, so a derived factory can replace this mapping. StaticColor is
            // the only case given the effect type and the first preference color.
            switch (effectType)
            {
                case PlatinumDevices.PlatinumDeviceLedEffectType.StaticColor:
                    settings = StaticColorEffect.GetSettings(effectType, preferences, preferences.GetColor(0));
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Arc:
                    settings = ArcEffect.GetSettings(preferences);

                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Blink:
                    settings = BlinkEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Clock:
                    settings = ClockEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.ColorShift:
                    settings = ColorShiftEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.ColorPulse:
                    settings = ColorPulseEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.ColorWave:
                    settings = ColorWaveEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.ColorWarp:
                    settings = ColorWarpEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Marquee:
                    settings = MarqueeEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Rainbow:
                    settings = RainbowEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.RainbowWave:
                    settings = RainbowWaveEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.SpiralRainbow:
                    settings = SpiralRainbowEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Heartbeat:
                    settings = HeartbeatEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Visor:
                    settings = VisorEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Reactive:
                    settings = ReactiveEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.Rain:
                    settings = RainEffect.GetSettings(preferences);
                    break;
                case PlatinumDevices.PlatinumDeviceLedEffectType.TronBlue:
                    settings = TronBlueEffect.GetSettings(preferences);
                    break;
                // Disabled and any effect type without its own case both fall to DisabledEffect,
                // which also receives effectType.
                case PlatinumDevices.PlatinumDeviceLedEffectType.Disabled:
                default:
                    settings = DisabledEffect.GetSettings(effectType, preferences);
                    break;
            }
            return settings;
        }

        /// <summary>
        /// Disables leds after the needed leds are configured.
        /// </summary>
        /// <param name="settings">Settings with leds that must be disabled</param>
        protected void DisableTail(OutgoingLedSettings settings)
        {
            // Starting from the palette size puts the padding entry appended below just past the
            // colors the effect already uses.
            int minIndex = settings.PaletteSettings.Colors.Count;

            // A random color index of 79 or less is treated as in use and raises minIndex past it;
            // larger values are ignored. Example: a 19-entry palette with RandomColorIndex0 = 0
            // and RandomColorIndex1 = 18 gives max(19, 0 + 1, 18 + 1) = 19.
            if (settings.ModeSettings.RandomColorIndex0 <= 79)
            {
                minIndex = Math.Max(minIndex, settings.ModeSettings.RandomColorIndex0 + 1);
            }

            if (settings.ModeSettings.RandomColorIndex1 <= 79)
            {
                minIndex = Math.Max(minIndex, settings.ModeSettings.RandomColorIndex1 + 1);
            }

            // When minIndex already reaches HardwareLedHelper.MaxLedCount, neither the palette nor
            // the index list changes.
            if (minIndex < HardwareLedHelper.MaxLedCount)
            {
                // The appended default RgbColor lands at the palette's previous count.
                settings.PaletteSettings.Colors.Add(new RgbColor());

                int paletteIndex = settings.IndexSettings.Indexes.Count;

                // LEDs that already have an index keep it, and every position from the current
                // index count up to MaxLedCount gets minIndex. With 16 indexes and the example
                // above, positions 16 onward are set to 19, provided MaxLedCount exceeds 19.
                for (int i = paletteIndex; i < HardwareLedHelper.MaxLedCount; i++)
                {
                    settings.IndexSettings.Indexes.Add((byte)minIndex);
                }
            }
        }
        #endregion
    }
}
