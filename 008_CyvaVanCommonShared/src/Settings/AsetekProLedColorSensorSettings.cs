/*
 * Settings for an Asetek Pro LED tied to a sensor: mode, speed, a color palette, a single color
 * and a temperature-to-color table. The parameterless constructor sets only a default sensor,
 * Rainbow mode and Medium speed, and leaves the lists null. The sensor constructor chains to it
 * and then fills in every default.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using System.Drawing;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class AsetekProLedColorSensorSettings
    {
        /// <summary>
        /// A static field, so BinaryFormatter never serializes it; every instance shares the same
        /// seven colors.
        /// </summary>
        private static List<RgbColor> rainbowColors = new List<RgbColor>()
        {
            new RgbColor(Color.Red.ToArgb()),
            new RgbColor(Color.Orange.ToArgb()),
            new RgbColor(Color.Yellow.ToArgb()),
            new RgbColor(Color.Green.ToArgb()),
            new RgbColor(Color.SkyBlue.ToArgb()),
            new RgbColor(Color.Blue.ToArgb()),
            new RgbColor(Color.Violet.ToArgb())
        };

        public AsetekProLedColorSensorSettings()
        {
            Sensor = default(SensorInstance);
            Mode = AsetekProLedMode.Rainbow;
            SpeedMode = AsetekCoolerProSpeedMode.Medium;
        }

        public AsetekProLedColorSensorSettings(SensorInstance sensor) : this()
        {
            Sensor = sensor;
            // Seven matches the number of entries in the rainbow list.
            NumberOfColors = 7;
            // Copies the shared list, so changes to Colors do not alter RainbowColors or other
            // instances.
            Colors = new List<RgbColor>(RainbowColors);
            SingleColor = new RgbColor(Color.Red.ToArgb());
            // Three colors listed green, yellow, red, next to the three temperatures 25, 35 and 45
            // below.
            TempModeColors = new List<RgbColor>
            {
                new RgbColor(0x00, 0xFF, 0x00),
                new RgbColor(0xFF, 0xFF, 0x00),
                new RgbColor(0xFF, 0x00, 0x00)
            };
            TempModeTemperatures = new List<float>()
            {
                25,35,45
            };
        }

        public SensorInstance Sensor { get; set; }
        public AsetekCoolerProSpeedMode SpeedMode { get; set; }
        public AsetekProLedMode Mode { get; set; }
        public byte NumberOfColors { get; set; }
        public List<RgbColor> Colors { get; set; }
        public RgbColor SingleColor { get; set; }

        public List<RgbColor> TempModeColors { get; set; }
        public List<float> TempModeTemperatures { get; set; }

        /// <summary>
        /// Returns the shared list itself, not a copy, so changing it changes the palette that
        /// later sensor instances copy.
        /// </summary>
        public static List<RgbColor> RainbowColors
        {
            get
            {
                return rainbowColors;
            }
        }
    }
}
