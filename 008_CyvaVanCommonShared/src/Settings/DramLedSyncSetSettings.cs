/*
 * Plain DRAM LED sync settings with a mode and brightness. They encode into a 7-byte header
 * followed by one device byte per sensor, and Unsync splits a multi-sensor setting into one
 * unsynced copy per sensor.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class DramLedSyncSetSettings : DramBaseLedSyncSetSettings
    {
        public DramLedSyncSetSettings()
        {
            Mode = DramLedMode.Default;
            Brightness = 100;
        }

        public DramLedSyncSetSettings(SensorInstance sensor) : this()
        {
            Sensors.Add(sensor);
        }

        public DramLedMode Mode { get; set; }

        public int Brightness { get; set; }

        public override byte[] ToBytes()
        {
            // Bytes 0-6 are mode, brightness, speed twice, delay, direction and sync flag, with
            // sensors from index 7. One sensor gives 8 bytes.
            byte[] bytes = new byte[7 + Sensors.Count];
            bytes[0] = (byte)this.Mode;
            // Brightness is an int cast to byte, so 300 would be written as 44.
            bytes[1] = (byte)this.Brightness;
            bytes[2] = (byte)this.Speed;
            bytes[3] = (byte)this.Speed;

            bytes[4] = (byte)this.LedSyncDelay;
            bytes[5] = (byte)this.LedSpeedDirection;
            bytes[6] = Convert.ToByte(this.IsSync);

            for (int i = 0; i < Sensors.Count; i++)
            {
                // Takes the text after the first '#' and subtracts one. A name without '#' throws,
                // and "A#1" writes 0.
                string deviceId = Sensors[i].OriginalName.Split('#')[1];
                bytes[7 + i] = (byte)(int.Parse(deviceId) - 1);    // to start from 0
            }

            return bytes;
        }

        public override IEnumerable<DramBaseLedSyncSetSettings> Unsync()
        {
            foreach (var sensor in this.Sensors)
            {
                // Every copy carries the same settings but only one sensor, with IsSync forced to
                // false. Copies are created lazily as the result is enumerated.
                var settingsTobeUnsynced = new DramLedSyncSetSettings(sensor)
                {
                    Brightness = this.Brightness,
                    IsSync = false,     // to be unsynced
                    LedSyncDelay = this.LedSyncDelay,
                    LedSpeedDirection = this.LedSpeedDirection,
                    Mode = this.Mode,
                    Speed = this.Speed,
                };

                yield return settingsTobeUnsynced;
            }
        }
    }
}
