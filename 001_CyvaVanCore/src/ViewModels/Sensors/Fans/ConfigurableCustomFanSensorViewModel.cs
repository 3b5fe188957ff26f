/*
 * Extends the configurable fan sensor with the temperature-to-percent curve chart: chart limits,
 * Celsius or Fahrenheit conversion, and the preset or custom curve for the mode chosen in the
 * dialog. The custom curve lives in an edit collection. InternalResetDialogData rebuilds it from
 * saved settings, and CreateSettingsFromCurrentState turns it back into CoolerCustomModeSettings
 * on save. Copying to another sensor of this kind carries over this edit collection and then
 * clamps the target's dialog values to the target's own limits. Presets here come from the single
 * AsetekCoolerPoints tables, with no per-device key.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using GalaSoft.MvvmLight.Messaging;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class ConfigurableCustomFanSensorViewModel : ConfigurableFanSensorViewModel, IDoubleChartFanModel
    {
        /// <summary>
        /// Edit copy of the custom curve. It stays null until InternalResetDialogData runs, and is
        /// saved as an empty CoolerCustomModeSettings while still null.
        /// </summary>
        private FanChartSensorPointsCollection customModePointsCollection; 
        public ConfigurableCustomFanSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices, int orderNumber = -1)
            : base(parent, sensorName, appCommonServices, orderNumber)
        {
            // Celsius or Fahrenheit is taken from the app setting once here, and
            // SetCurrentTemperatureType can change it later.
            SetCurrentTemperatureType(appCommonServices.AppSettings.ClinkSettings.IsInCelcius);
            YAxisMeasurementUnitKey = appCommonServices.StringProvider.GetString("MeasurementUnit.Percent");
            RegisterInPool();
            
        }

        public virtual CoolerCustomModeSettings CustomModeSettings
        {
            get
            {
                CoolerCustomModeSettings settings = CurrentFanSettings.CustomModeSettings;
                // Saved custom settings win, and the fallback is a curve built from the fixed
                // AsetekCoolerPoints.Custom set points.
                return settings ?? CoolerCustomModeSettings.CreateFromSetPoints(AsetekCoolerPoints.Custom);
            }
        }

        private string yaxisUnit;
        public string YAxisMeasurementUnitKey { 
            get { return yaxisUnit; } 
            set {
                // Set stores the value and raises a change notice so a bound axis label updates.
                Set(ref yaxisUnit, value);
            } 
        }

        #region Implementation of IDoubleChartFanModel

        private TemperatureType currentTemperatureType;
        public TemperatureType CurrentTemperatureType
        {
            get
            {
                return currentTemperatureType;
            }
            set
            {
                Set(ref currentTemperatureType, value);
            }
        }

        /// <summary>
        /// Limits are kept in Celsius and converted on each read, so with Celsius chosen the range
        /// is 20 to 100.
        /// </summary>
        public virtual int MinTemperature
        {
            get { return ConvertToCurrentTemperatureValue(20); }
        }

        public virtual int MaxTemperature
        {
            get { return ConvertToCurrentTemperatureValue(100); }
        }

        public virtual int MaxChartValue
        {
            get { return 100; }
        }

        /// <summary>
        /// With these limits, LeftBottomPoint is (20, 40) and RightTopPoint is (100, 100) in
        /// Celsius.
        /// </summary>
        public virtual int MinChartValue
        {
            get { return 40; }
        }

        public virtual FanSensorChartDataPoint LeftBottomPoint
        {
            get { return new FanSensorChartDataPoint(MinTemperature, MinChartValue); }
        }

        public virtual FanSensorChartDataPoint RightTopPoint
        {
            get
            {
                return new FanSensorChartDataPoint(MaxTemperature, MaxChartValue);
            }
        }


        public override GroupSupportType GroupSupportType
        {
            // ReadOnly keeps OnCopiedToSensors from writing group entries for this sensor into
            // other profiles.
            get { return GroupSupportType.ReadOnly; }
        }

        public virtual FanChartSensorPointsCollection DialogPointsCollection
        {
            get
            {
                // Every preset read builds a new collection. Custom returns the edit field itself,
                // and modes without a curve return null.
                switch (DialogFanMode)
                {
                    case ConfigurableFanMode.FanModeDefault:
                        return new FanChartSensorPointsCollection(AsetekCoolerPoints.Default, this, true);
                    case ConfigurableFanMode.FanModeQuiet:
                        return new FanChartSensorPointsCollection(AsetekCoolerPoints.Quiet, this, true);
                    case ConfigurableFanMode.FanModeBalanced:
                        return new FanChartSensorPointsCollection(AsetekCoolerPoints.Balanced, this, true);
                    case ConfigurableFanMode.FanModePerformance:
                        return new FanChartSensorPointsCollection(AsetekCoolerPoints.Performance, this, true);
                    case ConfigurableFanMode.FanModeCustom:
                        return customModePointsCollection;
                    default:
                        return null;

                }
            }
        }

        /// <summary>
        /// Overridable accessor for the edit collection, whose setter OnCopyToSensor uses on the
        /// target sensor.
        /// </summary>
        protected virtual FanChartSensorPointsCollection CustomModePointsCollection
        {
            get { return customModePointsCollection; }
            set
            {
                customModePointsCollection = value;
            }
        }

        #endregion
        protected override FanPumpType FanPumpType
        {
            get { return FanPumpType.AsetekFan; }
        }
        public override ISensorViewModel GetDefaultGroup()
        {
            // The parent must be an AsetekCoolerViewModel, and its TemperatureSensor becomes the
            // default group.
            return (ParentDevice as AsetekCoolerViewModel).TemperatureSensor;
        }

        protected override void InternalResetDialogData()
        {
            // Rebuilt before the base reset sets DialogFanMode. Any handler of that change notice
            // that reads DialogPointsCollection in Custom mode then gets the new collection, not
            // the previous one or null.
            customModePointsCollection = new FanChartSensorPointsCollection(CustomModeSettings, this, false);
            base.InternalResetDialogData();
        }

        public void SetCurrentTemperatureType(bool isCelsius)
        {
            CurrentTemperatureType = isCelsius ? TemperatureType.Celsius : TemperatureType.Fahrenheit;
        }

        public virtual FanChartType CurrentChartType()
        {
            // Fixed, Max, FixedRpm and ZeroRpm have no curve and show a value history. Every other
            // mode, including Custom, gets the interactive chart fed by DialogPointsCollection.
            switch (DialogFanMode)
            {
                case ConfigurableFanMode.FanModeFixed:
                case ConfigurableFanMode.FanModeMax:
                case ConfigurableFanMode.FanModeFixedRpm:
                    return FanChartType.ValueHistory;
                case ConfigurableFanMode.FanModeZeroRpm:
                    return FanChartType.ValueHistory;
                default:
                    return FanChartType.Interactive;
            }
        }

        protected override ConfigurableFanSetting CreateSettingsFromCurrentState(ProfileSettings profile)
        {
            ConfigurableFanSetting settings = base.CreateSettingsFromCurrentState(profile);
            // Adds the edited custom curve to the settings the base built from the dialog fields.
            settings.CustomModeSettings = customModePointsCollection != null
                                              ? customModePointsCollection.ToCoolerCustomModeSettings()
                                              : new CoolerCustomModeSettings();
            return settings;
        }

        protected override void FillFanModes()
        {
            FanModes = new List<ComboboxItemBase<ConfigurableFanMode>>
                {
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Default"), ConfigurableFanMode.FanModeDefault),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Quiet"), ConfigurableFanMode.FanModeQuiet),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Balanced"), ConfigurableFanMode.FanModeBalanced),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Performance"), ConfigurableFanMode.FanModePerformance),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Custom"), ConfigurableFanMode.FanModeCustom),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Fixed"), ConfigurableFanMode.FanModeFixed),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Max"), ConfigurableFanMode.FanModeMax)
                };
        }

        protected override void OnCopyToSensor(ISensorViewModel sensor)
        {
            // The base resets the target, which rebuilds the target's edit collection from its own
            // saved settings. It then copies mode, group, percentage and rpm from this sensor's
            // saved settings.
            base.OnCopyToSensor(sensor);

            var converted = sensor as ConfigurableCustomFanSensorViewModel;
            // The target gets a new collection made from this sensor's edited curve and bound to
            // the target. This sensor's own collection must already exist, so its dialog data must
            // have been reset before copying.
            converted.CustomModePointsCollection = new FanChartSensorPointsCollection(CustomModePointsCollection.ToCoolerCustomModeSettings(), converted, true);
            // Copied values may lie outside the target's limits, e.g. a Speed of 4000 copied onto
            // a sensor whose MaxSpeed is 3000 is cut to 3000.
            converted.CorrectOutOfRangeValues();
        }

        protected void CorrectOutOfRangeValues()
        {
            // Each value is clamped into its own range using this sensor's overridable limits. Min
            // is below Max for every limit pair defined here, so at most one branch of each pair
            // applies.
            if (DialogRpm < MinSpeed)
            {
                DialogRpm = MinSpeed;
            }
            else if (DialogRpm > MaxSpeed)
            {
                DialogRpm = MaxSpeed;
            }

            if (DialogPercentage < MinPercentage)
            {
                DialogPercentage = MinPercentage;
            }
            else if (DialogPercentage > MaxPercentage)
            {
                DialogPercentage = MaxPercentage;
            }
        }

        protected int ConvertToCurrentTemperatureValue(double celsiusValue)
        {
            // Celsius values pass through unchanged, e.g. 20 stays 20. Otherwise
            // ConvertToFahrenheit is applied, and either way MathUtil.Round turns the result into
            // an int.
            double value = CurrentTemperatureType == TemperatureType.Celsius ? celsiusValue : celsiusValue.ConvertToFahrenheit();
            return MathUtil.Round(value);
        }
    }
}
