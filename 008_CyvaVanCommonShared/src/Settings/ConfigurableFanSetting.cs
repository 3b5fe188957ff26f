/*
 * Serializable settings objects for Coolit-style devices: a fan or pump's mode, fixed speed and
 * custom curve; LED colours with temperature thresholds; and the temperature source for a sensor.
 * The sensor-based constructors chain to the parameterless ones, so defaults are set first and
 * then overridden. CoolerCustomModeSettings converts to and from the device's set-point type, and
 * CoolitLedSettings packs itself into a byte payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class ConfigurableFanSetting
    {
        /// <summary>
        /// Defaults used by the parameterless constructor, and therefore also by the sensor-based
        /// one through this().
        /// </summary>
        public const int DefaultPercentage = 40, DefaultSpeed = 500, DefaultZeroRpmTemp = 50;

        public ConfigurableFanSetting()
        {
            FanMode = ConfigurableFanMode.FanModeDefault;
            Percentage = DefaultPercentage;
            Speed = DefaultSpeed;
            ZeroRpmTemp = DefaultZeroRpmTemp;
        }

        /// <summary>
        /// Chains to this() for the default percentage, speed and zero-RPM temperature, then
        /// derives FanMode from the profile. GetFanMode is called without a base mode, so a profile
        /// whose Type and BaseType are both Custom ends up with FanModeDefault. CustomModeSettings
        /// stays null.
        /// </summary>
        public ConfigurableFanSetting(SensorInstance instance, ProfileSettings profile, FanPumpType fanPumpType)
            : this()
        {
            Sensor = instance;

            FanMode = fanPumpType.GetFanMode(profile);
        }

        public SensorInstance Sensor { get; set; }

        public ConfigurableFanMode FanMode { get; set; }
        
        public int Percentage { get; set; }
        
        public int Speed { get; set; }
        
        public CoolerCustomModeSettings CustomModeSettings { get; set; }
        
        public int ZeroRpmTemp { get; set; }
    }

    [Serializable]
    public class CoolerCustomModeSettings
    {
        public CoolerCustomModeSettings() { }
        /// <summary>
        /// Both sequences are copied into arrays straight away, so later changes to the source
        /// collections do not affect the settings.
        /// </summary>
        public CoolerCustomModeSettings(IEnumerable<double> temp, IEnumerable<double> perc)
        {
            Temperature = temp.ToArray();
            Percentage = perc.ToArray();
        }

        public double[] Temperature { get; set; }
        public double[] Percentage { get; set; }

        /// <summary>
        /// Widens each byte-sized temperature and fan value to double so the curve can be stored
        /// and edited in floating point.
        /// </summary>
        public static CoolerCustomModeSettings CreateFromSetPoints(CoolerFanProfile.SetPoints setPoints)
        {
            return new CoolerCustomModeSettings(setPoints.Temp.Select(t => (double) t), setPoints.Fan.Select(p => (double) p));
        }

        /// <summary>
        /// Rounds each point back through MathUtil.Round and casts temperatures to byte. Both
        /// arrays must be set; a null array makes Select throw ArgumentNullException.
        /// </summary>
        public CoolerFanProfile.SetPoints ToSetPoints()
        {
            return new CoolerFanProfile.SetPoints(Temperature.Select(p => (byte) MathUtil.Round(p)).ToArray(),
                                                  Percentage.Select(p => MathUtil.Round(p)).ToArray());
        }
    }

    [Serializable]
    public class CoolitLedSettings
    {
        public CoolitLedSettings()
        {
        }

        public CoolitLedSettings(SensorInstance instance)
            : this()
        {
            Sensor = instance;
        }

        public List<RgbColor> Colors { get; set; }

        public List<double> Temperatures { get; set; }

        public CoolitLedMode Mode { get; set; }
        
        public SensorInstance Sensor { get; set; }

        /// <summary>
        /// Builds the only fully populated instance: Static mode, four colours and three
        /// temperatures (20, 40, 60), which is exactly what ToBytes indexes.
        /// </summary>
        public static CoolitLedSettings CreateDefault(SensorInstance instance)
        {
            return new CoolitLedSettings(instance)
                {
                    Mode = CoolitLedMode.Static,
                    Colors = new List<RgbColor>
                        {
                            new RgbColor(0x00ff00),
                            new RgbColor(0xffff00),
                            new RgbColor(0xff0000),
                            new RgbColor(0x00ffff)
                        },
                    Temperatures = new List<double>
                        {
                            20, 40, 60
                        }
                };
        }

        /// <summary>
        /// Produces 16 bytes in a fixed order: mode, then the red, green and blue of colours 0 to
        /// 3, then temperatures 0 to 2 rounded to bytes. It needs at least four colours and three
        /// temperatures. Fewer makes the List indexer throw, and an instance built without
        /// CreateDefault has null lists.
        /// </summary>
        public byte[] ToBytes()
        {
            return new[]
                        {
                            (byte) Mode, Colors[0].Red, Colors[0].Green, Colors[0].Blue,
                            Colors[1].Red, Colors[1].Green, Colors[1].Blue,
                            Colors[2].Red, Colors[2].Green, Colors[2].Blue,
                            Colors[3].Red, Colors[3].Green, Colors[3].Blue,
                            Temperatures[0].RoundToByte(), Temperatures[1].RoundToByte(), Temperatures[2].RoundToByte()
                        };
        }
    }

    [Serializable]
    public class CoolitTempSettings
    {
        public CoolitTempSettings()
        {
        }

        public CoolitTempSettings(SensorInstance instance)
            : this()
        {
            Sensor = instance;
        }

        public TemperatureSensorType Type { get; set; }
        
        public SensorInstance Sensor { get; set; }

        /// <summary>
        /// Any sensor set up through this factory reads the Internal temperature source until Type
        /// is changed.
        /// </summary>
        public static CoolitTempSettings CreateDefault(SensorInstance instance)
        {
            return new CoolitTempSettings(instance)
                {
                    Type = TemperatureSensorType.Internal
                };
        }
    }
}
