/*
 * Records one threshold crossing, with the sensor id, its value, its settings and the actions to
 * run for it. Records are ordered by when their settings were last modified. Run invokes the
 * actions once and then drops them, so a later Run does nothing.
 */
using CyvaVan.DeviceCache.Items.Settings.Notification;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.DeviceCache.Services
{
    public class NotificationTriggeredInfo : IComparable, IComparable<NotificationTriggeredInfo>
    {
        /// <summary>
        /// A set, so adding the same delegate twice is refused and AddAction returns false.
        /// </summary>
        private readonly ISet<Action<bool>> actions = new HashSet<Action<bool>>();

        [JsonProperty("sensor-id")]
        public string SensorId { get; private set; }

        [JsonProperty("sensor-value")]
        public float Value { get; private set; }

        [JsonProperty("notification-settings")]
        public NotificationSettings NotificationSettings { get; private set; }

        public NotificationTriggeredInfo(string sensorId, float value, NotificationSettings settings)
        {
            SensorId = sensorId;
            Value = value;
            NotificationSettings = settings;
        }

        public bool AddAction(Action<bool> action)
        {
            return actions.Add(action);
        }

        public void Run(bool runMain)
        {
            actions.ToList().ForEach(a => a(runMain));
            actions.Clear();
        }

        public int CompareTo(object obj)
        {
            return CompareTo(obj as NotificationTriggeredInfo);
        }

        /// <summary>
        /// Orders records by TimeLastModified in ascending order. A null argument returns -1, which
        /// places this record before it.
        /// </summary>
        public int CompareTo(NotificationTriggeredInfo other)
        {
            if (other != null)
            {
                return NotificationSettings.TimeLastModified.CompareTo(other.NotificationSettings.TimeLastModified);
            }

            return -1;
        }
    }
}
