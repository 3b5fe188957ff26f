/*
 * Serializable alert settings for one sensor. It holds optional minimum and maximum thresholds and
 * the actions to take: run a file, shut down with an optional delay, set all fans to full, or
 * light all LEDs in a colour. EqualByFields compares every stored value rather than the object
 * reference.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class SensorNotificationData
    {
        /// <summary>
        /// Sets non-null starting values so EqualByFields can call Equals on FilePath and LedColor.
        /// Sensor stays unset unless the sensor constructor is used.
        /// </summary>
        public SensorNotificationData()
        {
            FilePath = string.Empty;
            LedColor = new RgbColor(0xff0000);
        }

        public SensorNotificationData(SensorInstance instance)
            : this()
        {
            Sensor = instance;
        }

        public SensorInstance Sensor { get; set; }

        public bool IsMinEnabled { get; set; }

        public double MinValue { get; set; }

        public bool IsMaxEnabled { get; set; }

        public double MaxValue { get; set; }

        public bool IsRunFile { get; set; }

        public string FilePath { get; set; }

        public bool IsShutdownPC { get; set; }

        public bool IsShutdownDelayEnabled { get; set; }

        public int ShutdownDelay { get; set; }

        public bool IsSetAllFans100Percents { get; set; }

        public bool IsTriggerAllLeds { get; set; }

        public RgbColor LedColor { get; set; }

        /// <summary>
        /// Returns false for a null argument. Otherwise this instance's Sensor, FilePath and
        /// LedColor must be non-null, because Equals is called on them. Thresholds are compared as
        /// exact doubles.
        /// </summary>
        public bool EqualByFields(SensorNotificationData obj)
        {
            if (obj == null)
            {
                return false;
            }

            return Sensor.Equals(obj.Sensor)
                   && IsMinEnabled == obj.IsMinEnabled
                   && MinValue == obj.MinValue
                   && IsMaxEnabled == obj.IsMaxEnabled
                   && MaxValue == obj.MaxValue
                   && IsRunFile == obj.IsRunFile
                   && FilePath.Equals(obj.FilePath)
                   && IsShutdownPC == obj.IsShutdownPC
                   && IsShutdownDelayEnabled == obj.IsShutdownDelayEnabled
                   && ShutdownDelay == obj.ShutdownDelay
                   && IsSetAllFans100Percents == obj.IsSetAllFans100Percents
                   && IsTriggerAllLeds == obj.IsTriggerAllLeds
                   && LedColor.Equals(obj.LedColor);
        }
    }
}
