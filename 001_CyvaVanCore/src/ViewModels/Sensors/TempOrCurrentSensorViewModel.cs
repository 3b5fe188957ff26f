namespace CyvaVan.Core.ViewModels.Sensors
{
    using System.Collections.Generic;
    using System.ComponentModel;

    using Common.DevicesDefinitions.Coolit;
    using Common.Shared.Settings;
    using Common.Shared.Settings.CachedSettings;
    using Common.Shared.Utils;

    using CyvaVan.Core.Services;
    using CyvaVan.Core.Settings;
    using CyvaVan.Core.Utils;

    /// <summary>
    /// Sensor whose stored Type chooses whether the raw reading is shown as a temperature or a
    /// current. DialogType is the unsaved choice made in the dialog, and ChartSensor is a separate
    /// unpooled temperature view model used for charting.
    /// </summary>
    public abstract class TempOrCurrentSensorViewModel<T> : TempWithIdSensorViewModel<T>
        where T : struct
    {
        private TemperatureSensorType dialogType;

        /// <summary>
        /// Initializes a new instance of the <see cref="TempOrCurrentSensorViewModel{T}"/> class.
        /// </summary>
        /// <param name="sensorId">The sensor id.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="sensorName">Name of the sensor.</param>
        /// <param name="appCommonServices">The application common services.</param>
        /// <param name="orderNumber">The order number.</param>
        protected TempOrCurrentSensorViewModel(T sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber = -1)
            : base(sensorId, parent, sensorName, appCommonServices, orderNumber)
        {
            // The chart sensor is created before DialogType is assigned, because its setter calls
            // UpdateChartSensor.
            this.ChartSensor = new TemperatureSensorViewModel(parent, this.Name, appCommonServices, orderNumber, false);
            this.PropertyChanged += this.OnPropertyChanged;

            this.DialogType = this.Type;
            // Runs last so it works from the DialogType that was just loaded.
            this.CorrectCurrentUnitSettings();
            this.UpdateChartSensor();
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="TempOrCurrentSensorViewModel{T}"/> class.
        /// </summary>
        ~TempOrCurrentSensorViewModel()
        {
            // Removes only this instance's own handler, so it has no effect on other subscribers.
            this.PropertyChanged -= this.OnPropertyChanged;
        }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public TemperatureSensorType Type
        {
            get
            {
                return AppServices.AppSettings.GetTempSettings(this.InstanceKey).Type;
            }

            set
            {
                // Saving a new settings object with only Type set may overwrite any other
                // temperature settings stored under this key.
                AppServices.AppSettings.SaveTempSettings(new CoolitTempSettings(this.InstanceKey) { Type = value });
                RaisePropertyChanged(() => this.Type);
            }
        }

        /// <summary>
        /// Gets or sets the type of the dialog.
        /// </summary>
        /// <value>
        /// The type of the dialog.
        /// </value>
        public TemperatureSensorType DialogType
        {
            get
            {
                return this.dialogType;
            }

            set
            {
                if (this.Set(ref this.dialogType, value))
                {
                    this.UpdateChartSensor();
                }
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public override double Value
        {
            get
            {
                return base.Value;
            }

            set
            {
                // Despite its name, this value is converted to current, not Celsius.
                var celsiusValue = MeasurementUnitConvertUtil.ConvertToCurrent(value);
                // The chart follows the dialog's choice so that it previews the unsaved type,
                // while the base value below follows the saved Type.
                this.ChartSensor.Value = this.DialogType == TemperatureSensorType.Current
                                             ? MeasurementUnitConvertUtil.ConvertToCurrent(value)
                                             : value;

                // In current mode a Fahrenheit display runs the current value through
                // ConvertFromFahrenheit; in temperature mode the raw value passes through
                // unchanged.
                base.Value = this.Type == TemperatureSensorType.Current
                                 ? this.IsCelsius
                                       ? celsiusValue
                                       : MeasurementUnitConvertUtil.ConvertFromFahrenheit(celsiusValue)
                                 : value;
            }
        }

        /// <summary>
        /// Gets the available sensor types.
        /// </summary>
        /// <value>
        /// The available sensor types.
        /// </value>
        public List<ComboboxItemBase<TemperatureSensorType>> Types
        {
            get
            {
                // A new list is built on every read, so each binding receives fresh items.
                return new List<ComboboxItemBase<TemperatureSensorType>>
                {
                   new ComboboxItemBase<TemperatureSensorType>(AppServices.StringProvider.GetString("CoolitTemp.Temp"), TemperatureSensorType.Temperature), 
                   new ComboboxItemBase<TemperatureSensorType>(AppServices.StringProvider.GetString("CoolitTemp.Current"), TemperatureSensorType.Current), 
                };
            }
        }

        /// <summary>
        /// Gets the type of the unit scale.
        /// </summary>
        /// <value>
        /// The type of the unit scale.
        /// </value>
        public override SensorUnitScaleType UnitScaleType
        {
            get
            {
                // Current readings use the inverse scale.
                return this.Type == TemperatureSensorType.Current ? SensorUnitScaleType.Inverse : SensorUnitScaleType.Regular;
            }
        }

        /// <summary>
        /// Gets or sets the chart sensor.
        /// </summary>
        /// <value>
        /// The chart sensor.
        /// </value>
        public TemperatureSensorViewModel ChartSensor { get; private set; }

        /// <summary>
        /// Invokes when the reset dialog data.
        /// </summary>
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();
            this.DialogType = this.Type;
        }

        /// <summary>
        /// Invokes when the save dialog data.
        /// </summary>
        protected override void InternalSaveDialogData()
        {
            // Type is written before the base save so that the base works with the new type; the
            // unit refresh runs after it so the unit key matches the saved type.
            var typeChanged = this.Type != this.DialogType;

            if (typeChanged)
            {
                this.Type = this.DialogType;
            }

            base.InternalSaveDialogData();

            if (typeChanged)
            {
                this.UnitChange(this.IsCelsius);
            }
        }

        /// <summary>
        /// Handles a unit changed.
        /// </summary>
        /// <param name="isCelciusFormat">if set to <c>true</c> [is celcius format].</param>
        public override void UnitChange(bool isCelciusFormat)
        {
            base.UnitChange(isCelciusFormat);

            this.UpdateChartSensor();

            // Any type other than Temperature replaces the unit key that the base set with the
            // current unit.
            if (this.Type != TemperatureSensorType.Temperature)
            {
                this.MeasurementUnitKey = "MeasurementUnit.Current";
            }
        }

        /// <summary>
        /// Charts the data reset minimum max.
        /// </summary>
        public override void ChartDataResetMinMax()
        {
            base.ChartDataResetMinMax();
            this.ChartSensor.ChartDataResetMinMax();
        }

        /// <summary>
        /// Converts from device data format.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The converted double value</returns>
        public override double ConvertFromDeviceDataFormat(double value)
        {
            // In current mode, device values go through the current conversion, both here and in
            // ConvertToDeviceDataFormat, instead of the temperature handling.
            if (this.Type != TemperatureSensorType.Temperature)
            {
                return MeasurementUnitConvertUtil.ConvertToCurrent(value);
            }

            return base.ConvertFromDeviceDataFormat(value);
        }

        /// <summary>
        /// Converts to device data format.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>The converted double value</returns>
        public override double ConvertToDeviceDataFormat(double value)
        {
            if (this.Type != TemperatureSensorType.Temperature)
            {
                return MeasurementUnitConvertUtil.ConvertFromCurrent(value);
            }

            return base.ConvertToDeviceDataFormat(value);
        }

        /// <summary>
        /// Updates the chart sensor.
        /// </summary>
        private void UpdateChartSensor()
        {
            if (this.ChartSensor == null)
            {
                return;
            }

            // The chart is held in Celsius mode whenever it shows current, so no Fahrenheit
            // conversion is applied to it.
            this.ChartSensor.UnitChange(this.IsCelsius || this.dialogType == TemperatureSensorType.Current);

            if (this.dialogType == TemperatureSensorType.Current)
            {
                this.ChartSensor.MeasurementUnitKey = "MeasurementUnit.Current";
            }
        }

        /// <summary>
        /// A current type loaded at startup is forced back to Temperature and saved at once, so
        /// every instance starts out as a temperature sensor.
        /// </summary>
        private void CorrectCurrentUnitSettings()
        {
            if (this.DialogType == TemperatureSensorType.Current)
            {
                // The name is copied into the dialog first so that the save that follows does not
                // write a stale dialog name.
                this.DialogViewName = this.Name;
                this.DialogType = TemperatureSensorType.Temperature;
                this.SaveDialogData();
            }
        }

        /// <summary>
        /// Called when property has been changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the chart sensor's name in step with a rename. Other property changes are
            // ignored here.
            if (e.PropertyName.Equals("Name"))
            {
                this.ChartSensor.Name = this.Name;
            }
        }
    }
}
