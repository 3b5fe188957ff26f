/*
 * Turns alert notifications from the data service into state on the sensor view models held in the
 * shared SensorViewModelPool. Each incoming alert is timestamped and dropped if it arrives within
 * two seconds of the last reset. Otherwise the matching tile is flagged, the reset tile is
 * switched on, and notifiable view models may be recolored. Resetting clears the service's alert
 * state for a profile, then clears the tiles and LED alerts, optionally publishes Normal and
 * records the reset time. The constructor also runs any file path the service pushes through
 * FileToRun.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace CyvaVan.Core.Services
{
    public class AlertStateService
    {
        #region Constructors (1) 

        public AlertStateService(IAppCommonServices services)
        {
            serviceApi = services.DataService;
            settings = services.AppSettings;

            resetNormalStateTile = new AlertStateResetTileViewModel(this);

            // Timestamp attaches arrival time so the predicate can compare it with lastResetTime;
            // only alerts that pass reach ProcessAlertSensor.
            serviceApi.AlertSensors.Timestamp().Where(ProcessAlertSensorPredicate).Select(p => p.Value).Subscribe(ProcessAlertSensor);
            serviceApi.FileToRun.Subscribe(path => OperatingSystemUtil.TryRunFile(path));
        }

        #endregion Constructors 

        #region Properties (2) 

        public AlertStateResetTileViewModel ResetAlertStateTile { get { return resetNormalStateTile; } }


        /// <summary>
        /// Backed by a Subject, so subscribers see only states published after they subscribe; this
        /// class publishes only Normal.
        /// </summary>
        public IObservable<ApplicationState> StateObservable
        {
            get
            {
                return stateSource;
            }
        }
        #endregion Properties 

        #region Methods (7) 

        // Public Methods (3) 

        public void RestoreNormalState(bool isNofifyStateChanged = true)
        {
            RestoreNormalState(settings.CurrentProfile, isNofifyStateChanged);
        }

        public void RestoreNormalState(string profileKey, bool isNofifyStateChanged = true)
        {
            // The service is told to reset first, and only then are the local tiles and LEDs
            // cleared.
            serviceApi.ResetAlertState(profileKey);
            var viewModels = SensorViewModelPool.Instance.Sensors.Data.OfType<IAlertStateTile>();
            foreach (var viewModel in viewModels)
            {
                viewModel.IsInAlertState = false;
            }

            // Clearing uses RgbColor.Empty as the colour while disabling alert lighting on every
            // notifiable view model.
            EnableAlertStateNotifiable(false, RgbColor.Empty);
            resetNormalStateTile.IsAlertStateOn = false;

            if (isNofifyStateChanged)
            {
                stateSource.OnNext(ApplicationState.Normal);
            }

            // Stamped last, so alerts that arrive during the reset are compared against the
            // previous reset time.
            lastResetTime = DateTime.Now;
        }


        /// <summary>
        /// A profile switch resets the alert state without publishing Normal on StateObservable.
        /// </summary>
        public void RestoreOnProfileChanged(string profileKey)
        {
            RestoreNormalState(profileKey, false);
        }

        // Private Methods (4) 

        private bool ProcessAlertSensorPredicate(Timestamped<SensorInstance> data)
        {
            // Both sides are converted to UTC so that local and offset times compare as one
            // instant. For example, a reset at 10:00:00 and an alert at 10:00:01.5 give 1.5 s,
            // which is less than 2 s, so the alert is dropped. An alert at 10:00:02 passes,
            // because the comparison is >=. Before any reset, lastResetTime is DateTime.MinValue,
            // so every alert passes.
            var sensorTime = data.Timestamp.ToLocalTime().UtcDateTime;
            var lastTime = lastResetTime.ToUniversalTime();

            var dif = sensorTime.Subtract(lastTime);
            return dif >= MinimumResetDistance;
        }

        private void ProcessAlertSensor(SensorInstance sensor)
        {
            // The first view model whose InstanceKey equals the sensor is taken; if it is not an
            // IAlertStateTile, the as cast yields null and nothing happens.
            var viewModel = SensorViewModelPool.Instance.Sensors.Data.FirstOrDefault(s => s.InstanceKey.Equals(sensor)) as IAlertStateTile;

            // A tile already in alert state is skipped, so a repeated alert for the same sensor
            // does not notify again until a reset clears it.
            if (viewModel != null && !viewModel.IsInAlertState)
            {
                viewModel.IsInAlertState = true;
                resetNormalStateTile.IsAlertStateOn = true;

                NotifyBySensor(sensor);
            }
        }

        private void NotifyBySensor(SensorInstance sensor)
        {
            var notifySettings = settings.GetNotificationSettings(sensor);

            // Without notification settings for the sensor, or with IsTriggerAllLeds off, the tile
            // is still flagged but no LEDs change.
            if (notifySettings != null)
            {
                if (notifySettings.IsTriggerAllLeds)
                {
                    EnableAlertStateNotifiable(true, notifySettings.LedColor);
                }
            }
        }

        private void EnableAlertStateNotifiable(bool enable, RgbColor alerColor)
        {
            var viewModels = from t in SensorViewModelPool.Instance.Sensors.Data.OfType<IAlertStateNotifiable>()
                             select t;

            // Every notifiable view model in the pool is changed, not only the one for the
            // alerting sensor.
            foreach (var viewModel in viewModels)
            {
                viewModel.IsAlertStateEnabled = enable;
                viewModel.AlertStateColor = alerColor;
            }
        }

        #endregion Methods 

        #region Attributes (6) 

        private readonly IReadableSettings settings;
        private readonly IServiceApi serviceApi;
        /// <summary>
        /// Alerts timestamped less than this long after the last reset are ignored by
        /// ProcessAlertSensorPredicate.
        /// </summary>
        private static readonly TimeSpan MinimumResetDistance = TimeSpan.FromSeconds(2);

        private readonly AlertStateResetTileViewModel resetNormalStateTile;
        private DateTime lastResetTime = DateTime.MinValue;
        private readonly Subject<ApplicationState> stateSource = new Subject<ApplicationState>();

        #endregion Attributes 

        public enum ApplicationState
        {
            Normal,
            Alert
        }
    }
}
