/*
 * Wraps the effect the factory picks for one group and strip mode. It supplies that effect's
 * per-tick colours and passes temperatures on to temperature effects.
 */
using CyvaVan.Common.LedEffects.ProDevices.Effects;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.LedEffects.ProDevices
{
    public class ProDeviceGroupColorEffect
    {
        private BaseEffect effect;

        public ProDeviceGroupColorEffect(LedStripGroup group, LedStripMode mode)
        {
            effect = EffectsFactory.GetEffect(group, mode);
        }

        internal LedStripGroup Group
        {
            get
            {
                return effect.Group;
            }
        }

        internal RgbColor[] GetNextFrame()
        {
            if (effect != null)
            {
                return effect.NextFrame();
            }

            // A null effect gives an empty frame, so it fills no slots and the generator's offset
            // does not advance.
            return new RgbColor[0];
        }

        internal void UpdateTemperature(double temperature)
        {
            // Other effect kinds ignore temperature updates.
            if (effect is TemperatureEffect)
            {
                ((TemperatureEffect)effect).SetTemperature(temperature);
            }
        }
    }
}
