/*
 * Runs a one-second timer that asks the device cache to refresh temperatures until Dispose cancels
 * it. GetExternalTemperature turns a sensor id into an ExternalTemperatureResult for a parent
 * device. The result depends on whether the sensor is found in the cache, whether it belongs to
 * the parent, and whether the id carries an index marker.
 */
using System;
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.DeviceCache.Items.Devices;
using CyvaVan.DeviceCache.Items.Sensors;

namespace CyvaVan.DeviceCache.Services
{
    public class ExternalTemperatureService : IDisposable
    {
        private IDisposable subscription = null;

        public ExternalTemperatureService()
        {
            // Observable.Interval ticks on a timer thread, first after 1000 ms, so
            // UpdateTemperatures runs off the caller's thread.
            subscription = Observable.Interval(TimeSpan.FromMilliseconds(1000))
                .Subscribe(t =>
                {
                    UpdateTemperatures();
                });
        }

        /// <summary>
        /// A blank id gives an empty result. A cached temperature FloatSensor gives an external
        /// result with its value, or an internal one with value and index when the parent owns it.
        /// A sensor that is found but is not a temperature FloatSensor also gives an empty result,
        /// while a missing one is handled by the branch below.
        /// </summary>
        public ExternalTemperatureResult GetExternalTemperature(BaseDevice parentDevice, string sensor)
        {
            if (!string.IsNullOrWhiteSpace(sensor))
            {
                var esSensor = GlobalLocator.DeviceCache.GetSensor(sensor) as FloatSensor;
                if (esSensor != null && esSensor.SensorType.IsTemp())
                {
                    if (parentDevice.GetSensor(esSensor.Id) == null)
                    {
                        // Convert.ToByte rounds the float value to the nearest whole number (36.6
                        // becomes 37) and throws OverflowException outside 0–255.
                        return ExternalTemperatureResult.CreateExternalSensor(Convert.ToByte(esSensor.Value));
                    }
                    else
                    {
                        return ExternalTemperatureResult.CreateInternalSensor(System.Convert.ToByte(esSensor.Value), System.Convert.ToByte(esSensor.Index));
                    }
                }
                else if (esSensor == null)
                {
                    // A sensor missing from the cache whose id starts with the parent's id counts
                    // as internal, with value 0 and its index taken from the id.
                    if (sensor.StartsWith(parentDevice.Id))
                    {
                        return ExternalTemperatureResult.CreateInternalSensor(Convert.ToByte(0), Convert.ToByte(ParseSensorIndexFromSensorId(sensor)));
                    }
                    else
                    {
                        return ExternalTemperatureResult.CreateExternalSensor(Convert.ToByte(0));
                    }
                }
            }
            return ExternalTemperatureResult.CreateEmpty();
        }

        /// <summary>
        /// Reads the number between "sensindex&lt;" and the next '&gt;'; for example
        /// "dev1sensindex&lt;12&gt;" gives 12. A missing marker or empty brackets give 0, and
        /// non-numeric or over-255 text makes Convert.ToByte throw.
        /// </summary>
        private byte ParseSensorIndexFromSensorId(string sensor)
        {
            string search = "sensindex<";
            int start = sensor.IndexOf(search);
            if (start >= 0)
            {
                start += search.Length;
                int end = sensor.IndexOf('>', start);
                // end > start rejects an empty "sensindex<>" and a missing closing bracket, where
                // IndexOf returns -1.
                if (end > start)
                {
                    string index = sensor.Substring(start, end - start);
                    return Convert.ToByte(index);
                }
            }
            return 0;
        }

        /// <summary>
        /// Stops the timer; the constructor always assigns the subscription.
        /// </summary>
        public void Dispose()
        {
            subscription.Dispose();
        }

        private void UpdateTemperatures()
        {
            GlobalLocator.DeviceCache.UpdateTemperatures();
        }
    }
}
