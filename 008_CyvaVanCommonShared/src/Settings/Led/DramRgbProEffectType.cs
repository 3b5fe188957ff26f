/*
 * Twelve effect types; None is zero, so an unset value is None rather than an effect.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum DramRgbProEffectType
    {
        None,
        Static,
        ColorPulse,
        ColorShift,
        ColorWave,
        Marquee,
        Rainbow,
        RainbowWave,
        SpiralRainbow,
        Visor,
        Synchronization,
        Visualizer,
    }
}
