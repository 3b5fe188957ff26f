namespace CyvaVan.Core.ViewModels.Sensors
{
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Core.ViewModels.Interfaces;
    using CyvaVan.Core.Services;

    /// <summary>
    /// Alert state notifiable sensor.
    /// </summary>
    /// <typeparam name="T">The type of the sensor value.</typeparam>
    public abstract class AlertStateNotifiableSensorViewModel<T> : SensorViewModelBase<T>, IAlertStateNotifiable
    {
        /// <summary>
        /// The value of IsAlertStateEnabled property.
        /// </summary>
        private bool isAlertStateEnabled;

        /// <summary>
        /// The value of AlertStateColor property.
        /// </summary>
        private RgbColor alertStateColor = RgbColor.Empty;

        /// <summary>
        /// Ctor for all.
        /// </summary>
        /// <param name="parentDevice">The parent.</param>
        /// <param name="measurementUnitKey">The unit Key.</param>
        /// <param name="sensorName">The original sensor name.</param>
        /// <param name="appServices">The app services.</param>
        /// <param name="sensorOrderNumber">The order number in device definition.</param>
        protected AlertStateNotifiableSensorViewModel(DeviceViewModelBase parentDevice, string measurementUnitKey, string sensorName, IAppCommonServices appServices, int sensorOrderNumber = -1)
            : base(parentDevice, measurementUnitKey, sensorName, appServices, sensorOrderNumber)
        {
        }

        /// <inheritdoc/>
        public bool IsAlertStateEnabled
        {
            get
            {
                return this.isAlertStateEnabled;
            }

            set
            {
                this.Set(ref this.isAlertStateEnabled, value);
            }
        }

        /// <inheritdoc/>
        public RgbColor AlertStateColor
        {
            get
            {
                return this.alertStateColor;
            }

            set
            {
                this.Set(ref this.alertStateColor, value);
            }
        }

        /// <summary>
        /// Reset alert state and save dialog data.
        /// </summary>
        protected override void InternalSaveDialogData()
        {
            // The alert is cleared before the base save runs, so saving always leaves the alert
            // off.
            this.IsAlertStateEnabled = false;
            base.InternalSaveDialogData();
        }
    }
}
