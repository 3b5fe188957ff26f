/*
 * Holds the lighting settings for one liquid cooler sensor and packs them into a fixed byte
 * layout. The constructor sets defaults: white main LED, cyan fade target, red high-temperature
 * warning at 45.0, lights and high-temperature warning on, fade and throb off.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Utils;
using System;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class LiquidCoolerSettings
    {
        public LiquidCoolerSettings()
        {
            MainLed = new RgbColor(0xFFFFFF);
            FadeTo = new RgbColor(0x00FFFF);
            HighTempWarning = new RgbColor(0xFF0000);

            HighTemp = 45.0;
            FadeThrobInt = 10;
            ThrobSeq = 5;

            IsLightEnable = true;
            IsFadeEnable = false;
            IsThrobEnable = false;
            IsHighTempEnable = true;
        }

        public LiquidCoolerSettings(SensorInstance instance)
            : this()
        {
            Sensor = instance;
        }

        public RgbColor MainLed { get; set; }

        public RgbColor FadeTo { get; set; }

        public RgbColor HighTempWarning { get; set; }

        public double HighTemp { get; set; }

        public byte FadeThrobInt { get; set; }

        public byte ThrobSeq { get; set; }

        public bool IsLightEnable { get; set; }

        public bool IsFadeEnable { get; set; }

        public bool IsThrobEnable { get; set; }

        public bool IsHighTempEnable { get; set; }

        public AsetekCoolerFanControlType FanType { get; set; }

        public SensorInstance Sensor { get; set; }

        public static LiquidCoolerSettings CreateDefault(SensorInstance instance)
        {
            return new LiquidCoolerSettings(instance);
        }

        /// <summary>
        /// Returns 16 bytes: main LED, fade and warning colors as R,G,B each (bytes 0-8), HighTemp
        /// through MathUtil.RoundToByte (9), FadeThrobInt (10), ThrobSeq (11), then the four enable
        /// flags as 1 or 0 (12-15); FanType and Sensor are left out. With defaults, bytes 0-8 are
        /// FF FF FF 00 FF FF FF 00 00 and 10-15 are 10, 5, 1, 0, 0, 1.
        /// </summary>
        public byte[] ToBytes()
        {
            return new byte[] {
            MainLed.Red,
            MainLed.Green,
            MainLed.Blue,
            FadeTo.Red,
            FadeTo.Green,
            FadeTo.Blue,
            HighTempWarning.Red,
            HighTempWarning.Green,
            HighTempWarning.Blue,
            MathUtil.RoundToByte(HighTemp),
            FadeThrobInt,
            ThrobSeq,
            (byte)(IsLightEnable ? 1: 0),
            (byte)(IsFadeEnable ? 1: 0),
            (byte)(IsThrobEnable ? 1: 0),
            (byte)(IsHighTempEnable ? 1: 0)
        };
        }
    }
}
