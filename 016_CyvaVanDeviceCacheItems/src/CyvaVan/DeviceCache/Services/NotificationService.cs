/*
 * Watches sensor values against notification thresholds and runs the fan, LED, file and shutdown
 * actions when those thresholds are crossed. SetNotification subscribes to a sensor's ValueChanged
 * stream, filtered to values that reach an unhandled active threshold. OnNotification then builds
 * a NotificationTriggeredInfo that holds one action per crossed threshold. Until the nested helper
 * is done, these triggers are held in its sorted cache and released later by SendNotification;
 * after that, each trigger runs at once. SuppressNotification clears the handled flags, the set of
 * triggered notifications and the helper's counter, so the holding phase starts again.
 */
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Notification;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyvaVan.Common.Shared.Utils;
using System.Reactive.Subjects;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Reactive.Linq;

namespace CyvaVan.DeviceCache.Services
{
    public class NotificationService : IDisposable
    {
        /// <summary>
        /// Holds triggers that arrive before the helper is done, ordered by the settings'
        /// TimeLastModified through NotificationTriggeredInfo.CompareTo.
        /// </summary>
        private class SuppressNotificationHelper
        {
            /// <summary>
            /// SortedSet treats items that compare as zero as duplicates, so two triggers whose
            /// settings share the same TimeLastModified are stored only once.
            /// </summary>
            private readonly SortedSet<NotificationTriggeredInfo> notificationInfoCache = new SortedSet<NotificationTriggeredInfo>();

            private const int MinValue = 0;
            private const int MaxValue = 1;
            /// <summary>
            /// Counts updates that found cached items; the helper is done once this passes
            /// MaxValue, so the second such update releases the cache.
            /// </summary>
            private int i = MinValue;

            private readonly Subject<NotificationTriggeredInfo> onNotificationTriggered;

            public ISet<NotificationTriggeredInfo> NotificationInfoCache
            {
                get { return notificationInfoCache; }
            }

            public bool IsDone
            {
                get { return i > MaxValue; }
            }

            public SuppressNotificationHelper(Subject<NotificationTriggeredInfo> onNotificationTriggered)
            {
                this.onNotificationTriggered = onNotificationTriggered;
            }

            public async void Update()
            {
                bool haveItems;
                List<NotificationTriggeredInfo> items = null;

                // The cache is copied and emptied, once it is released, under the same lock that
                // OnNotification takes, so no trigger is lost between the two. Only updates that
                // found items advance the counter; empty updates leave it unchanged.
                lock (NotificationInfoCache)
                {
                    haveItems = NotificationInfoCache.Count > 0 && Interlocked.Increment(ref i) > MaxValue;

                    if (haveItems)
                    {
                        items = NotificationInfoCache.ToList();
                        NotificationInfoCache.Clear();
                    }
                }

                if (haveItems)
                {
                    // Every trigger except the latest runs with runMain false, so its actions mark
                    // themselves handled without alerting devices or shutting down. Example: for
                    // cached triggers ordered t1 < t2 < t3, t1 and t2 run here, and t3 runs alone
                    // after the delay with runMain true.
                    foreach (NotificationTriggeredInfo item in items.Take(items.Count - 1))
                    {
                        ProcessTriggeredInfo(onNotificationTriggered, item, false);
                    }

                    await Task.Delay(TimeSpan.FromMilliseconds(50)); // wait while for another notify
                    ProcessTriggeredInfo(onNotificationTriggered, items.Last(), true);
                }
            }

            /// <summary>
            /// Runs the trigger's actions before publishing, so the Handled flags and timestamps
            /// are already updated when subscribers to the subject receive the item.
            /// </summary>
            public static void ProcessTriggeredInfo(Subject<NotificationTriggeredInfo> onNotificationTriggered, NotificationTriggeredInfo item, bool runMain, [CallerMemberName] string name = null)
            {
                item.Run(runMain);
                onNotificationTriggered.OnNext(item);
            }

            /// <summary>
            /// Puts the counter back to zero, so IsDone turns false and triggers are cached again
            /// until two more updates find items.
            /// </summary>
            public void Reset()
            {
                Interlocked.Exchange(ref i, MinValue);
            }
        }

        private readonly SuppressNotificationHelper suppressNotificationHelper;
        private readonly SettingsCache settingsCache;
        /// <summary>
        /// Keyed by sensor id. A sensor cleared by ClearSubscription keeps its key, with a null
        /// value.
        /// </summary>
        private readonly Dictionary<string, IDisposable> subscriptions = new Dictionary<string, IDisposable>();
        /// <summary>
        /// Settings that have triggered since the last SuppressNotification. The LED and colour
        /// queries read this set, and suppression empties it.
        /// </summary>
        private readonly HashSet<NotificationSettings> notifications = new HashSet<NotificationSettings>();
        /// <summary>
        /// Set by the fan action even when that action runs without runMain, and cleared only by
        /// SuppressNotification.
        /// </summary>
        private bool isFansNotified = false;

        private readonly Subject<NotificationTriggeredInfo> onNotificationTriggered =
            new Subject<NotificationTriggeredInfo>();

        public NotificationService(SettingsCache settingsCache)
        {
            this.settingsCache = settingsCache;
            // The helper publishes through the same subject as this service, so cached and
            // immediate triggers reach the same observers.
            suppressNotificationHelper = new SuppressNotificationHelper(onNotificationTriggered);
        }

        /// <summary>
        /// True while any settings have triggered since the last suppression.
        /// </summary>
        public bool IsNotificationTriggered => notifications.Count > 0;

        public IObservable<NotificationTriggeredInfo> NotificationTriggered => onNotificationTriggered;

        public bool IsFansNotified()
        {
            return isFansNotified;
        }

        public bool IsLedsNotified()
        {
            return notifications.Any(n => n.LedAction.Active);
        }
    
        /// <summary>
        /// Among triggered settings with an active LED action, returns the colour of the one with
        /// the latest Timestamp, which each LED action sets when it runs. Returns null when there
        /// is none.
        /// </summary>
        public string GetNotificationColor()
        {
            var ledAction = notifications.Where(n => n.LedAction.Active).OrderByDescending(n => n.Timestamp).FirstOrDefault();

            return ledAction?.LedAction.LedColor;
        }

        public void SetNotification(SensorSettingPair sensorNotification)
        {
            var sensor = sensorNotification.Sensor as BaseSensorValue<float>;
            var notification = sensorNotification.Settings as NotificationSettings;

            // The settings are handed to the cache before the null checks, so this call is made
            // even when the casts fail.
            settingsCache.SetNotifications(sensor, notification);

            if (sensor != null && notification != null)
            {
                // Disposes any earlier subscription for this sensor id, so this method never
                // leaves two filters on one sensor feeding OnNotification.
                ClearSubscription(sensor);

                if (notification.IsActive())
                {
                    // The filter reads the notification's fields on every value, so once an action
                    // is handled, values above its threshold stop passing unless another unhandled
                    // threshold is reached. Example: with a fan threshold of 80 and an LED
                    // threshold of 90, a value of 85 passes for the fan. After the fan is handled,
                    // 85 no longer passes, but 95 still passes for the LED.
                    subscriptions[sensor.Id] = sensor.ValueChanged.Where(
                        v => notification.FanAction.Active && v.Value >= notification.FanAction.Value && !notification.FanAction.Handled ||
                             notification.LedAction.Active && v.Value >= notification.LedAction.Value && !notification.LedAction.Handled ||
                             notification.FileAction.Active && v.Value >= notification.FileAction.Value && !notification.FileAction.Handled ||
                             notification.ShutdownAction.Active && v.Value >= notification.ShutdownAction.Value && !notification.ShutdownAction.Handled
                    ).Subscribe(OnNotification);
                }
            }
        }
    
        /// <summary>
        /// ORs the flags that RemoveHandle returns for each triggered notification, so each out
        /// value is true if any notification reported it.
        /// </summary>
        public void SuppressNotification(out bool fanAction, out bool ledAction)
        {
            fanAction = false;
            ledAction = false;
            suppressNotificationHelper.Reset();

            foreach (var notification in notifications.ToList())
            {

                bool faAction, lAction;
                notification.RemoveHandle(out faAction, out lAction);

                fanAction |= faAction;
                ledAction |= lAction;
            }

            notifications.Clear();
            isFansNotified = false;
        }
    
        public void SendNotification()
        {
            suppressNotificationHelper.Update();
        }

        public void Dispose()
        {
            // Skips entries that ClearSubscription has set to null.
            foreach (var subscription in subscriptions)
            {
                subscription.Value?.Dispose();
            }
        }

        /// <summary>
        /// Acts only when the sensor id already has an entry; in that case the id's settings are
        /// also removed from settingsCache.
        /// </summary>
        private void ClearSubscription(BaseSensorValue<float> sensor)
        {
            if (subscriptions.ContainsKey(sensor.Id))
            {
                if (subscriptions[sensor.Id] != null)
                {
                    subscriptions[sensor.Id].Dispose();
                    subscriptions[sensor.Id] = null;
                }

                settingsCache.RemoveSettings(sensor.Id);
            }
        }

        private void OnNotification(ISetSensorValueNotified<float> sensor)
        {
            // Proceeds only when the value source is a BaseSensor whose cached settings are
            // NotificationSettings; anything else is ignored.
            if (sensor is BaseSensor realSensor && settingsCache.GetNotifications(realSensor) is NotificationSettings notification)
            {
                if (!notifications.Contains(notification))
                {
                    notifications.Add(notification);
                }

                bool hasAction = false;
                // Each crossed threshold adds its own new lambda, so AddAction returns true for
                // each one, and hasAction records that at least one action is pending.
                NotificationTriggeredInfo triggerInfo = new NotificationTriggeredInfo(realSensor.Id, sensor.Value, notification);

                if (notification.FanAction.Active && sensor.Value >= notification.FanAction.Value && !notification.FanAction.Handled)
                {
                    // With runMain false the fans are not alerted, but the action is still marked
                    // handled and the fan flag is still set.
                    hasAction |= triggerInfo.AddAction(runMain =>
                    {
                        if (runMain)
                        {
                            GlobalLocator.DeviceCache.AlertFans();
                        }

                        notification.FanAction.Handled = true;
                        isFansNotified = true;
                    });
                }

                if (notification.LedAction.Active && sensor.Value >= notification.LedAction.Value && !notification.LedAction.Handled)
                {
                    hasAction |= triggerInfo.AddAction(runMain =>
                    {
                        // Set whether or not runMain is true, so GetNotificationColor can still
                        // rank this notification.
                        notification.Timestamp = DateTime.Now;

                        if (runMain)
                        {
                            GlobalLocator.DeviceCache.AlertLeds(notification.LedAction.LedColor);
                        }

                        notification.LedAction.Handled = true;
                    });
                }

                if (notification.FileAction.Active && sensor.Value >= notification.FileAction.Value && !notification.FileAction.Handled)
                {
                    hasAction |= triggerInfo.AddAction(runMain =>
                    {
                        notification.FileAction.Handled = true;
                    });
                }

                if (notification.ShutdownAction.Active && sensor.Value >= notification.ShutdownAction.Value && !notification.ShutdownAction.Handled)
                {
                    hasAction |= triggerInfo.AddAction(runMain =>
                    {
                        if (runMain)
                        {
                            OperatingSystemUtil.ShutdownPC(notification.ShutdownAction.Timeout);
                        }

                        notification.ShutdownAction.Handled = true;
                    });
                }

                if (hasAction)
                {
                    // Decided under the cache lock, so the choice between running now and caching
                    // cannot interleave with Update copying and clearing the cache.
                    lock (suppressNotificationHelper.NotificationInfoCache)
                    {
                        if (suppressNotificationHelper.IsDone)
                        {
                            // Once the helper is done, triggers bypass the cache: the settings are
                            // updated and the actions run with runMain true straight away.
                            triggerInfo.NotificationSettings.Update();
                            SuppressNotificationHelper.ProcessTriggeredInfo(onNotificationTriggered, triggerInfo, true);
                        }
                        else
                        {
                            suppressNotificationHelper.NotificationInfoCache.Add(triggerInfo);
                        }
                    }
                }
            }
        }
    }
}
