namespace CyvaVan.Service.Common.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Common.Shared.Utils;
    using Interfaces;

    /// <summary>
    /// Class handle only Alert events of matched sensor key and skip all others.
    /// Also it raises notification only one time per sensor while the service is running.
    /// As soon as we received alert of the sensor it is recorded in hashset and  will
    /// not raise event for the second time.
    /// </summary>
    public class NotificationProcessor
    {
        private readonly IDevicesMonitor devicesMonitor;
        private readonly HashSet<SensorInstance> alertSensorsCollection = new HashSet<SensorInstance>();

        public NotificationProcessor(IDevicesMonitor monitor)
        {
            this.devicesMonitor = monitor;
        }

        public void ProcessSensorData(SensorNotificationData notification, SensorValue sensValue)
        {
            // Limits are strict: a value equal to MinValue or MaxValue does not trigger, and a
            // disabled limit never triggers.
            bool trigMinValue = notification.IsMinEnabled && sensValue.Value < notification.MinValue;
            bool trigMaxValue = notification.IsMaxEnabled && sensValue.Value > notification.MaxValue;
            bool trigValues = trigMaxValue || trigMinValue;
            // True when the sensor has not alerted yet; after the first alert it stays false until
            // ResetAlertState.
            bool isStaleState = !alertSensorsCollection.Contains(sensValue.Sensor);

            // Actions run before the sensor is recorded, so an exception from an action leaves it
            // unrecorded and the next alerting value tries again.
            if (trigValues && isStaleState)
            {
                this.RaiseNotificationActions(notification, sensValue.Sensor);
                alertSensorsCollection.Add(sensValue.Sensor);
            }
        }

        public SensorInstance[] GetAlertSensors()
        {
            return alertSensorsCollection.ToArray();
        }

        /// <summary>
        /// Clears every recorded sensor so each can alert once more, and restores fans that an
        /// alert set to full speed.
        /// </summary>
        public  void ResetAlertState()
        {
            alertSensorsCollection.Clear();
            devicesMonitor.RestoreAllFansFromAlert();
        }

        private void RaiseNotificationActions(SensorNotificationData notification, SensorInstance sensor)
        {
            if (notification.IsShutdownPC)
            {
                // Without the delay option the shutdown is requested with a delay of zero.
                OperatingSystemUtil.ShutdownPC(notification.IsShutdownDelayEnabled ? notification.ShutdownDelay : 0);
            }

            // Run-file is skipped when the path is null or empty even if the option is enabled.
            if (notification.IsRunFile && !string.IsNullOrEmpty(notification.FilePath))
            {
                devicesMonitor.SendRunFileRequest(notification.FilePath);
            }

            if (notification.IsSetAllFans100Percents)
            {
                devicesMonitor.SetAllFans100Percents();
            }

            if (notification.IsTriggerAllLeds)
            {
                devicesMonitor.SetAllLedsColor(notification.LedColor);
            }
        }
    }
}
