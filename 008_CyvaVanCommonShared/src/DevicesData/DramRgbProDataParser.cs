/*
 * Converts generic LED strip group settings into the DRAM RGB Pro effect, color-mode, direction
 * and speed enums. The effect type must be parsed first, because the other three parsers take it
 * as an argument. That effect can override the requested value: some effects force a fixed color
 * mode, direction or speed. Any input with no mapping falls back to Static, Selected, Up or
 * Medium.
 */
namespace CyvaVan.Common.Shared.DevicesData
{
    using CyvaVan.Common.Shared.Settings.Led;
    internal static class DramRgbProDataParser
    {
        /// <summary>
        /// Maps one to one by name. Any group mode without a case returns Static instead of
        /// throwing. This mapping never produces DramRgbProEffectType.Rainbow.
        /// </summary>
        internal static DramRgbProEffectType Parse(LedStripGroupMode value)
        {
            switch (value)
            {
                case LedStripGroupMode.ColorPulse:
                    return DramRgbProEffectType.ColorPulse;
                case LedStripGroupMode.ColorShift:
                    return DramRgbProEffectType.ColorShift;
                case LedStripGroupMode.ColorWave:
                    return DramRgbProEffectType.ColorWave;
                case LedStripGroupMode.Marquee:
                    return DramRgbProEffectType.Marquee;
                case LedStripGroupMode.RainbowWave:
                    return DramRgbProEffectType.RainbowWave;
                case LedStripGroupMode.SpiralRainbow:
                    return DramRgbProEffectType.SpiralRainbow;
                case LedStripGroupMode.Static:
                    return DramRgbProEffectType.Static;
                case LedStripGroupMode.Visor:
                    return DramRgbProEffectType.Visor;
            }

            return DramRgbProEffectType.Static;
        }

        /// <summary>
        /// Rainbow-style effects, Marquee and Static always return Selected, whatever color type
        /// was chosen. Only ColorPulse, ColorShift, ColorWave, Visor, or an effect not checked
        /// here, can return Random, and only when the value is Random. For example, ColorShift with
        /// Random gives Random, but Static with Random gives Selected.
        /// </summary>
        internal static DramRgbProColorMode Parse(LedStripColorType value, DramRgbProEffectType effectType)
        {
            if (effectType == DramRgbProEffectType.SpiralRainbow
                || effectType == DramRgbProEffectType.RainbowWave
                || effectType == DramRgbProEffectType.Rainbow)
            {
                return DramRgbProColorMode.Selected;
            }

            if (effectType == DramRgbProEffectType.Marquee || effectType == DramRgbProEffectType.Static)
            {
                return DramRgbProColorMode.Selected;
            }

            switch (value)
            {
                case LedStripColorType.Random:
                    return DramRgbProColorMode.Random;
                case LedStripColorType.Fixed:
                    return DramRgbProColorMode.Selected;
                default:
                    return DramRgbProColorMode.Selected;
            }
        }

        /// <summary>
        /// Which directions are allowed depends on the effect. SpiralRainbow rotates, the wave-like
        /// effects take all four linear directions, and Marquee takes only vertical ones. Any other
        /// effect, such as Static, ColorPulse or ColorShift, always gets Up.
        /// </summary>
        internal static DramRgbProDirection Parse(LedStripGroupDirection value, DramRgbProEffectType effectType)
        {
            if (effectType == DramRgbProEffectType.SpiralRainbow)
            {
                switch (value)
                {
                    case LedStripGroupDirection.Backward:
                        return DramRgbProDirection.CounterClockwise;
                    case LedStripGroupDirection.Forward:
                        return DramRgbProDirection.Clockwise;
                    default:
                        // Left, Right or any other direction cannot express a rotation, so they
                        // fall back to Up.
                        return DramRgbProDirection.Up;
                }
            }

            if (effectType == DramRgbProEffectType.RainbowWave
                || effectType == DramRgbProEffectType.ColorWave
                || effectType == DramRgbProEffectType.Visor)
            {
                switch (value)
                {
                    case LedStripGroupDirection.Backward:
                        return DramRgbProDirection.Down;
                    case LedStripGroupDirection.Forward:
                        return DramRgbProDirection.Up;
                    case LedStripGroupDirection.Left:
                        return DramRgbProDirection.Left;
                    case LedStripGroupDirection.Right:
                        return DramRgbProDirection.Right;
                    default:
                        return DramRgbProDirection.Up;
                }
            }

            if (effectType == DramRgbProEffectType.Marquee)
            {
                switch (value)
                {
                    case LedStripGroupDirection.Backward:
                        return DramRgbProDirection.Down;
                    case LedStripGroupDirection.Forward:
                        return DramRgbProDirection.Up;
                    // Marquee has no horizontal mapping, so Left and Right become Up.
                    default:
                        return DramRgbProDirection.Up;
                }
            }

            return DramRgbProDirection.Up;
        }

        internal static DramRgbProEffectSpeed Parse(LedStripGroupSpeed value, DramRgbProEffectType effectType)
        {
            // Static ignores the requested speed and always sends Medium. Slow with Static gives
            // Medium, while Slow with ColorWave gives Slow.
            if (effectType == DramRgbProEffectType.Static)
            {
                return DramRgbProEffectSpeed.Medium;
            }

            switch (value)
            {
                case LedStripGroupSpeed.Fast:
                    return DramRgbProEffectSpeed.Fast;
                case LedStripGroupSpeed.Middle:
                    return DramRgbProEffectSpeed.Medium;
                case LedStripGroupSpeed.Slow:
                    return DramRgbProEffectSpeed.Slow;
                default:
                    return DramRgbProEffectSpeed.Medium;
            }
        }
    }
}
