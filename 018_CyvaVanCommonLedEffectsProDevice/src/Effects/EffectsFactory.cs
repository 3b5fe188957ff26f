namespace CyvaVan.Common.LedEffects.ProDevices.Effects
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Settings.Led;

    /// <summary>
    /// Chooses the software effect of a group by its mode. A group that is off shows black; a
    /// mode without its own effect shows the group's first colour.
    /// </summary>
    internal static class EffectsFactory
    {
        internal static BaseEffect GetEffect(LedStripGroup group, LedStripMode mode)
        {
            switch (group.Mode)
            {
                case LedStripGroupMode.Strobing:
                    return new StrobingEffect(group, mode);
                case LedStripGroupMode.Sequential:
                    return new SequentialEffect(group, mode);
                case LedStripGroupMode.Temperature:
                    return new TemperatureEffect(group, mode);
                case LedStripGroupMode.Visor:
                    return new VisorEffect(group, mode);
                case LedStripGroupMode.RainbowWaveSequential:
                case LedStripGroupMode.Airflow:
                    return new RainbowWaveSequentialEffect(group, mode);
                case LedStripGroupMode.Off:
                    group.ColorFirst = new RgbColor();
                    return new StaticEffect(group, mode);
                default:
                    return new StaticEffect(group, mode);
            }
        }
    }
}
