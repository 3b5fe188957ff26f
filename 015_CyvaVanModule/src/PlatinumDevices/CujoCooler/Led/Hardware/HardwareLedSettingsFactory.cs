/*
 * Turns LED preferences plus a chosen effect into outgoing settings for the cooler's lighting
 * hardware. CreateSettings first tops up the colors for random mode, then hands the preferences to
 * the static builder for that effect, and falls back to the disabled effect for any unlisted type.
 * Every result then passes through DisableTail, which appends one extra palette color and pads the
 * index list up to the hardware maximum with that tail position.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
using CyvaVan.Common.Shared;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware.Effects;
using System;
using ILedSettingsFactory = CyvaVan.Module.PlatinumDevices.Common.ILedSettingsFactory;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Led.Hardware
{
    internal class HardwareLedSettingsFactory : ILedSettingsFactory
    {
        public OutgoingLedSettings CreateSettings(PlatinumDeviceLedPreferences preferences, PlatinumDeviceLedEffectType effectType)
        {
            OutgoingLedSettings settings = null;
            // Random mode reads at least two colors, so a missing or one-entry array is replaced
            // by two random colors; this writes back into the caller's preferences object.
            if (preferences.ColorMode == PlatinumDeviceLedColorMode.Random)
            {
                if (preferences.Colors == null || preferences.Colors.Length < 2)
                {
                    preferences.Colors = new RgbColor[] { RgbColorRandomizer.Next(), RgbColorRandomizer.Next() };
                }
            }
            switch (effectType)
            {
                case PlatinumDeviceLedEffectType.StaticColor:
                    // Static color is given the effect type and the first color taken from
                    // preferences; the other listed effects read what they need from preferences
                    // themselves.
                    settings = StaticColorEffect.GetSettings(effectType, preferences, preferences.GetColor(0));
                    break;

                case PlatinumDeviceLedEffectType.Blink:
                    settings = BlinkEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.Clock:
                    settings = ClockEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.ColorShift:
                    settings = ColorShiftEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.ColorPulse:
                    settings = ColorPulseEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.ColorWave:
                    settings = ColorWaveEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.ColorWarp:
                    settings = ColorWarpEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.Marquee:
                    settings = MarqueeEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.Rainbow:
                    settings = RainbowEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.RainbowWave:
                    settings = RainbowWaveEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.SpiralRainbow:
                    settings = SpiralRainbowEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.Visor:
                    settings = VisorEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.Reactive:
                    settings = ReactiveEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.Rain:
                    settings = RainEffect.GetSettings(preferences);
                    break;

                case PlatinumDeviceLedEffectType.TronBlue:
                    settings = TronBlueEffect.GetSettings(preferences);
                    break;

                // Any effect type without a case here, including one later added to the enum,
                // falls to the disabled effect, which also receives the requested type.
                default:
                    settings = DisabledEffect.GetSettings(effectType, preferences);
                    break;
            }
            // Runs on every result, so each effect builder must return settings with non-null
            // palette, index and mode settings, or this call throws.
            DisableTail(settings);
            return settings;
        }

        /// <summary>
        /// Finds the first palette position past everything the effect uses; if that is below the
        /// hardware LED maximum, it appends one default-valued color and fills the remaining index
        /// entries with that position. Example: three palette colors and both random color indexes
        /// above 79 give tailIndex 3, so a default color is appended at position 3 and every index
        /// from the current count up to MaxLedCount is set to 3.
        /// </summary>
        private void DisableTail(OutgoingLedSettings settings)
        {
            int tailIndex = settings.PaletteSettings.Colors.Count;
            // Random color indexes above 79 are not counted; an index at or below 79 pushes
            // tailIndex to at least that index + 1, so the tail position lands past it.
            if (settings.ModeSettings.RandomColorIndex0 <= 79)
            {
                tailIndex = Math.Max(tailIndex, settings.ModeSettings.RandomColorIndex0 + 1);
            }
            if (settings.ModeSettings.RandomColorIndex1 <= 79)
            {
                tailIndex = Math.Max(tailIndex, settings.ModeSettings.RandomColorIndex1 + 1);
            }
            // If tailIndex already reaches the maximum, nothing is appended and the index list
            // stays as the effect built it. If the index list already holds MaxLedCount entries,
            // the loop adds nothing, but the extra color is still appended.
            if (tailIndex < HardwareLedHelper.MaxLedCount)
            {
                settings.PaletteSettings.Colors.Add(default(RgbColor));
                int indexesCount = settings.IndexSettings.Indexes.Count;
                for (int i = indexesCount; i < HardwareLedHelper.MaxLedCount; ++i)
                {
                    settings.IndexSettings.Indexes.Add((byte)tailIndex);
                }
            }
        }
    }
}
