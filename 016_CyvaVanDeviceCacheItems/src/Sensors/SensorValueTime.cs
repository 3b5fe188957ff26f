/*
 * Pairs a read-only value with its creation time in fractional seconds since the Unix epoch,
 * serialised as value and time.
 */
using System;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public class SensorValueTime<T>
        {
            private readonly T value;
            private readonly double time;
            
            public SensorValueTime(T value)
            {
                this.value = value;
                // Subtracting the epoch DateTime from UtcNow gives elapsed UTC seconds. For
                // example, 90.5 seconds after the epoch yields 90.5.
                this.time = (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
            }
            
            [JsonProperty("value")]
            public T Value
            {
                get { return this.value; }
            }
            
            [JsonProperty("time")]
            public double Time
            {
                get { return this.time; }
            }
        }
}
