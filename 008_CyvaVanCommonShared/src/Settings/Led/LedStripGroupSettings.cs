/*
 * Serializable settings tying a sensor instance to an LED strip group; the parameterless
 * constructor sets StripGroup to Default, and the sensor constructor chains to it.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings.Led
{
    [Serializable]
    public class LedStripGroupSettings
    {
        public LedStripGroupSettings()
        {
            StripGroup = LedStripGroup.Default;
        }

        public LedStripGroupSettings(SensorInstance instance)
            : this()
        {
            Sensor = instance;
        }

        public SensorInstance Sensor { get; set; }

        public LedStripGroup StripGroup { get; set; }
    }
}
