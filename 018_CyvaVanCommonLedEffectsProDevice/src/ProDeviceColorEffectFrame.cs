/*
 * Holds one animation tick for both channels: the colour of each LED slot, the mode of each group
 * in effect order, and each channel's strip mode. The generator builds one per tick and the
 * controller publishes it. The arrays are stored as passed, not copied.
 */
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;

namespace CyvaVan.Common.LedEffects.ProDevices
{
    public class ProDeviceColorEffectFrame
    {
        public ProDeviceColorEffectFrame(RgbColor[] first, LedStripGroupMode[] firstGroupModes, LedStripMode firstMode, RgbColor[] second, LedStripGroupMode[] secondGroupModes, LedStripMode secondMode)
        {
            FirstChannel = first;
            SecondChannel = second;
            FirstMode = firstMode;
            SecondMode = secondMode;
            FirstGroupModes = firstGroupModes;
            SecondGroupModes = secondGroupModes;
        }

        public RgbColor[] FirstChannel { get; private set; }

        public RgbColor[] SecondChannel { get; private set; }

        public LedStripMode FirstMode { get; private set; }

        public LedStripMode SecondMode { get; private set; }

        public LedStripGroupMode[] FirstGroupModes { get; private set; }

        public LedStripGroupMode[] SecondGroupModes { get; private set; }
    }
}
