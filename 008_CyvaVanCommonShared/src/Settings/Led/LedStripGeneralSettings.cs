/*
 * Serializable per-LED-port settings for a sensor: the strip type, brightness and the list of
 * group identifiers. The static factories build the defaults for each kind of device from the port
 * index, choosing which port is connected and how many group identifiers it gets. Every factory
 * sets brightness to 100.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings.Led
{
    [Serializable]
    public class LedStripGeneralSettings
    {
        public LedStripGeneralSettings()
        {
            // Starts empty so the factories can add identifiers directly.
            StripGroupIdentifiers = new List<string>();
        }

        public LedStripGeneralSettings(SensorInstance instance) : this()
        {
            Sensor = instance;
        }

        /// <summary>
        /// Sensors the led strip belongs to.
        /// </summary>
        public SensorInstance Sensor { get; set; }

        /// <summary>
        /// Led strip led type mode.
        /// </summary>
        public LedStripMode LedStripMode { get; set; }

        /// <summary>
        /// Led strip brightness setting.
        /// </summary>
        public byte Brightness { get; set; }

        /// <summary>
        /// Led strip group identifiers.
        /// </summary>
        public List<string> StripGroupIdentifiers { get; set; }

        /// <summary>
        /// Port 0 becomes an RGB strip with one group, and any other index is Disconnected with no
        /// groups.
        /// </summary>
        public static LedStripGeneralSettings CreateDefault(SensorInstance instance, int ledIndex)
        {
            var settings = new LedStripGeneralSettings(instance)
            {
                LedStripMode = ledIndex == 0 ? LedStripMode.RGBLedStrip : LedStripMode.Disconnected,
                Brightness = 100,
            };

            if (ledIndex == 0)
            {
                // Group identifiers are the current DateTime tick count written as text.
                settings.StripGroupIdentifiers.Add(DateTime.Now.Ticks.ToString());
            };

            return settings;
        }

        /// <summary>
        /// Port 0 becomes an RGB fan with six groups, and any other index is Disconnected.
        /// </summary>
        public static LedStripGeneralSettings CreateJotunDefault(SensorInstance instance, int ledIndex)
        {
            var settings = new LedStripGeneralSettings(instance)
            {
                LedStripMode = ledIndex == 0 ? LedStripMode.RGBLedFan : LedStripMode.Disconnected,
                Brightness = 100,
            };

            // Jotun has 6 separate groups
            if (ledIndex == 0)
            {
                // One tick reading is taken and offset by the loop index, so the six identifiers
                // within this call are distinct. With ticks T, they are T through T+5.
                var time = DateTime.Now.Ticks;
                for (int i = 0; i < 6; i++)
                {
                    settings.StripGroupIdentifiers.Add((time + i).ToString());
                }
            }

            return settings;
        }

        /// <summary>
        /// This is the reverse of the other factories: port 0 is Disconnected and every other index
        /// becomes an LL fan. Only index 1 receives groups, so index 2 would be an LL fan with an
        /// empty list.
        /// </summary>
        public static LedStripGeneralSettings CreateCrystalDefault(SensorInstance instance, int ledIndex)
        {
            var settings = new LedStripGeneralSettings(instance)
            {
                LedStripMode = ledIndex == 0 ? LedStripMode.Disconnected : LedStripMode.RGBLedLlFan,
                Brightness = 100,
            };

            // Crystal has 3 separate groups
            if (ledIndex == 1)
            {
                var time = DateTime.Now.Ticks;
                for (int i = 0; i < 3; i++)
                {
                    settings.StripGroupIdentifiers.Add((time + i).ToString());
                }
            }

            return settings;
        }

        /// <summary>
        /// Port 0 becomes an LL fan with three consecutive tick identifiers, and any other index is
        /// Disconnected.
        /// </summary>
        public static LedStripGeneralSettings CreateRevenantDefault(SensorInstance instance, int ledIndex)
        {
            var settings = new LedStripGeneralSettings(instance)
            {
                LedStripMode = ledIndex == 0 ? LedStripMode.RGBLedLlFan : LedStripMode.Disconnected,
                Brightness = 100,
            };

            // Revenant has 3 separate groups
            if (ledIndex == 0)
            {
                var time = DateTime.Now.Ticks;
                for (int i = 0; i < 3; i++)
                {
                    settings.StripGroupIdentifiers.Add((time + i).ToString());
                }
            }

            return settings;
        }

        /// <summary>
        /// Port 0 is a Spec Omega strip with one group. Every other index is an RGB fan, but only
        /// index 1 gets two groups, so index 2 or higher is a fan with no identifiers.
        /// </summary>
        public static LedStripGeneralSettings CreateSpecOmegaDefault(SensorInstance instance, int ledIndex)
        {
            var settings = new LedStripGeneralSettings(instance)
            {
                LedStripMode = ledIndex == 0 ? LedStripMode.RGBSpecOmegaLedStrip : LedStripMode.RGBLedFan,
                Brightness = 100,
            };

            if (ledIndex == 0)
            {
                settings.StripGroupIdentifiers.Add(DateTime.Now.Ticks.ToString());
            }
            else if (ledIndex == 1)
            {
                var time = DateTime.Now.Ticks;
                for (int i = 0; i < 2; i++)
                {
                    settings.StripGroupIdentifiers.Add((time + i).ToString());
                }
            }

            return settings;
        }

        /// <summary>
        /// Port 0 becomes DramRGBPro and others are Disconnected. Unlike the other factories, no
        /// group identifiers are added for any index.
        /// </summary>
        public static LedStripGeneralSettings CreateDramRgbProDefault(SensorInstance instance, int ledIndex)
        {
            var settings = new LedStripGeneralSettings(instance)
            {
                LedStripMode = ledIndex == 0 ? LedStripMode.DramRGBPro : LedStripMode.Disconnected,
                Brightness = 100,
            };

            return settings;
        }
    }
}
