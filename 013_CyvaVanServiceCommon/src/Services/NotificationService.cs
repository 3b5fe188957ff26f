/*
 * Feeds each sensor value from the provider's stream, together with that sensor's notification
 * settings, into a NotificationProcessor. Values from the first 15 seconds after subscribing are
 * dropped. Later values are ignored while the stored profile key differs from the current profile,
 * or when the provider's sensor count has just changed. ResetAlertState stores a new profile key
 * and clears the processor's alert state.
 */
namespace CyvaVan.Service.Common.Services
{
    using System;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Common.Shared.Settings.CachedSettings;
    using CyvaVan.Common.Shared.Utils;
    using Interfaces;

    public class NotificationService
    {
        private readonly IReadableSettings settingsSource;
        private readonly SensorValueProvider sensorValuesProvider;
        private readonly NotificationProcessor notificationProcessor;

        private int sensorsCount;
        private string profileKey;

        public NotificationService(IReadableSettings settings, IDevicesMonitor monitor, SensorValueProvider valuesProvider)
        {
            this.sensorValuesProvider = valuesProvider;
            this.settingsSource = settings;
            this.profileKey = settings.CurrentProfile;
            this.notificationProcessor = new NotificationProcessor(monitor);
            sensorValuesProvider.SensorValues.Skip(TimeSpan.FromSeconds(15)).Subscribe(this.OnSensorDataChanged);
        }

        public SensorInstance[] GetAlertSensors()
        {
            return notificationProcessor.GetAlertSensors();
        }

        public Task ResetAlertState(string profileKey)
        {
            // Until this key matches the settings' current profile, OnSensorDataChanged returns
            // early, so no alerts are evaluated.
            this.profileKey = profileKey;
            this.notificationProcessor.ResetAlertState();
            return CompletedTask.Empty;
        }

        private void OnSensorDataChanged(SensorValue sensValue)
        {
            // Changed modeled profile, wait till UI applies settings to device.
            if (!this.profileKey.Equals(this.settingsSource.CurrentProfile))
            {
                return;
            }

            // Initial sync.
            if (this.sensorsCount != this.sensorValuesProvider.SensorsCount)
            {
                // sensorsCount starts at 0, so the first value that gets past the profile check is
                // consumed here whenever the provider reports a nonzero count; only later values
                // reach the processor.
                this.sensorsCount = this.sensorValuesProvider.SensorsCount;
                return;
            }

            var notification = this.settingsSource.GetNotificationSettings(sensValue.Sensor);

            notificationProcessor.ProcessSensorData(notification, sensValue);
        }
    }
}
