/*
 * RGB variant of the DRAM LED sync settings. It adds a mode, a color count and a color list,
 * encodes them into a fixed-layout byte packet, and can split a multi-sensor setting into one
 * unsynced setting per sensor. The sensor constructor seeds seven rainbow colors from
 * CreateRainbowColors.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.DevicesDefinitions.Common;
using System.Drawing;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class DramLedRgbSyncSetSettings : DramBaseLedSyncSetSettings
    {
        /// <summary>
        /// Colors stays null here and NumberOfColors stays 0, so Colors must be set before ToBytes
        /// reads Colors.Count.
        /// </summary>
        public DramLedRgbSyncSetSettings()
        {
            this.Mode = DramLedRgbMode.Rainbow;
        }

        public DramLedRgbSyncSetSettings(SensorInstance sensor) : this()
        {
            Sensors.Add(sensor);
            NumberOfColors = 7;
            Colors = CreateRainbowColors();
        }

        public DramLedRgbMode Mode { get; set; }

        public int NumberOfColors { get; set; }

        public List<RgbColor> Colors { get; set; }

        public override byte[] ToBytes()
        {
            // Layout: bytes 0-7 are mode, brightness, speed twice, delay, direction, sync flag and
            // color count. Bytes 8-28 hold seven RGB triples (7 * 3 = 21), and there is one byte
            // per sensor from index 29. Two sensors give 7 + 22 + 2 = 31 bytes.
            byte[] bytes = new byte[7 + 22 + Sensors.Count];
            bytes[0] = (byte)this.Mode;
            bytes[1] = 100;     // brightness max
            bytes[2] = (byte)this.Speed;
            bytes[3] = (byte)this.Speed;

            bytes[4] = (byte)this.LedSyncDelay;
            bytes[5] = (byte)this.LedSpeedDirection;
            bytes[6] = Convert.ToByte(this.IsSync);
            bytes[7] = (byte)NumberOfColors;
            for (int i = 0; i < 7; i++)
            {
                // A list shorter than seven leaves the remaining triples as zero, and colors past
                // the seventh are not written.
                if (Colors.Count > i)
                {
                    bytes[8 + (i * 3)] = Colors[i].Red;
                    bytes[8 + (i * 3) + 1] = Colors[i].Green;
                    bytes[8 + (i * 3) + 2] = Colors[i].Blue;
                }
            }

            for (int i = 0; i < Sensors.Count; i++)
            {
                // Takes the text after the first '#' in the name. A name without '#' throws
                // IndexOutOfRangeException, and non-numeric text throws FormatException. A name
                // "A#3" writes byte 2.
                string deviceId = Sensors[i].OriginalName.Split('#')[1];
                bytes[29 + i] = (byte)(int.Parse(deviceId) - 1);    // to start from 0
            }

            return bytes;
        }

        public static List<RgbColor> CreateRainbowColors()
        {
            return new List<RgbColor>
            {
                new RgbColor(Color.Red.ToArgb()),
                new RgbColor(Color.Orange.ToArgb()),
                new RgbColor(Color.Yellow.ToArgb()),
                new RgbColor(Color.Green.ToArgb()),
                new RgbColor(Color.SkyBlue.ToArgb()),
                new RgbColor(Color.Blue.ToArgb()),
                new RgbColor(Color.Violet.ToArgb()),
            };
        }

        public override IEnumerable<DramBaseLedSyncSetSettings> Unsync()
        {
            foreach (var sensor in this.Sensors)
            {
                // The sensor constructor sets seven rainbow colors, but the initializer then
                // replaces them with a copy of this list made by ToList, so each result owns its
                // own list.
                var settingsTobeUnsynced = new DramLedRgbSyncSetSettings(sensor)
                {
                    Colors = this.Colors.ToList(),
                    IsSync = false,     // to be unsynced
                    LedSyncDelay = this.LedSyncDelay,
                    LedSpeedDirection = this.LedSpeedDirection,
                    Mode = this.Mode,
                    NumberOfColors = this.NumberOfColors,
                    Speed = this.Speed,
                };

                // Because of yield, the copies are built only as the caller enumerates, reading
                // this object's values at that moment.
                yield return settingsTobeUnsynced;
            }
        }
    }
}
