using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors
{
    /// <summary>
    /// Base class for tiles representing temperature measurements.
    /// </summary>
    public class TemperatureSensorViewModel : FloatValueSensorViewModelBase, IHasNotificationOptions, IAlertStateTile
    {
        private bool isInAlertState;
        private bool isCelcius;

        /// <summary>
        /// Creates valid instance of <see cref="TemperatureSensorViewModel"/>.
        /// </summary>
        /// <param name="parent">ViewModel of device that the new sensor belongs to. Can be <c>null</c>.</param>
        /// <param name="orderNumber">If sensors should be sorted then their order number should be provided accordingly</param>
        /// <param name="registerInPool">If true then sensor is added to SensorPool otherwise not.</param>
        public TemperatureSensorViewModel(DeviceViewModelBase parent,
            string sensorName, IAppCommonServices appCommonServices, int orderNumber = -1, bool registerInPool = true)
            : base(parent, "MeasurementUnit.Celsius", sensorName, appCommonServices, orderNumber)
        {
            NotificationOptions = new NotificationOptionsViewModel(this, appCommonServices);
            // The unit is taken from the settings before registration, so pooled consumers see the
            // right unit.
            UnitChange(appCommonServices.AppSettings.ClinkSettings.IsInCelcius);
            if (registerInPool) RegisterInPool();
        }

        public override string Name
        {
            get { return base.Name; }
            set
            {
                base.Name = value;
                // The groups cache is told of the new name, so group listings show it.
                GroupsCache.Instance.UpdateName(this);
            }
        }

        public override double Value
        {
            get { return base.Value; }
            // Incoming values are in Celsius. In Fahrenheit mode they are converted before they
            // are stored, so Value always holds display units.
            set { base.Value = isCelcius ? value : MeasurementUnitConvertUtil.ConvertToFahrenheit(value); }
        }

        public bool IsCelsius
        {
            get { return isCelcius; }
        }
        public override string TypeLabel
        {
            get { return AppServices.StringProvider.GetString("SensorLabel.Temperature"); }
        }

        /// <summary>
        /// Indicates whether the sensor is in a warning state according to its notification options.
        /// </summary>
        public bool IsInAlertState
        {
            get { return isInAlertState; }
            set { Set(ref isInAlertState, value, propertyName: "IsInAlertState"); }
        }

        public NotificationOptionsViewModel NotificationOptions { get; private set; }

        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();
            NotificationOptions.RestoreFromSettings();
        }

        protected override void InternalSaveDialogData()
        {
            base.InternalSaveDialogData();
            NotificationOptions.SaveToSettings();
        }

        /// <summary>
        /// The chart is cleared because the old points were in the other unit and would mix scales.
        /// </summary>
        public virtual void UnitChange(bool isCelciusFormat)
        {
            isCelcius = isCelciusFormat;
            MeasurementUnitKey = isCelcius ? "MeasurementUnit.Celsius" : "MeasurementUnit.Fahrenheit";
            ChartData.ResetChartData();
        }

        /// <summary>
        /// Turns a display value back to Celsius for the device. It only converts in Fahrenheit
        /// mode.
        /// </summary>
        public override double ConvertToDeviceDataFormat(double value)
        {
            return IsCelsius ? value : MeasurementUnitConvertUtil.ConvertFromFahrenheit(value);
        }

        public override double ConvertFromDeviceDataFormat(double value)
        {
            return IsCelsius ? value : MeasurementUnitConvertUtil.ConvertToFahrenheit(value);
        }
    }
}
