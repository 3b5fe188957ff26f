/*
 * Adapts the group-capable configurable fan sensor for one fan on an AsetekCoolerProViewModel
 * device, with its own limits, a percent chart scale, per-device preset curves and a nine-entry
 * mode list. Preset curves come from AsetekCoolerProPoints tables indexed by the parent device's
 * Pid, so each lookup depends on that Pid. The default group is the first
 * AsetekProTempSensorViewModel in the parent's "Main" sensor view. On save, the base chain stores
 * this sensor's settings first. This sensor's group setting is then pushed to every other fan and
 * LED color sensor in that view, so the device's fans and LEDs share one group.
 */
using System.Collections.Generic;
using CyvaVan.Common; 
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Settings;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.Messaging;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
	public class AsetekProFanSensorViewModel : ConfigurableFanSensorWithGroupViewModel<AsetekProSensorID>, IAsetekProSensor
	{
        private readonly SensorInstance groupInstanceKey;

        public AsetekProFanSensorViewModel(AsetekProSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(sensorId, parent, sensorName, appCommonServices)
        {
            // The base constructors run first and the last of them sets an rpm unit, so the Y axis
            // is switched back to percent to match the 25–100 chart range below.
            YAxisMeasurementUnitKey = appCommonServices.StringProvider.GetString("MeasurementUnit.Percent");
            // The group key is built from the parent device part of this sensor's instance key
            // plus the fixed label "Fan", and GroupInstanceKey returns it.
            groupInstanceKey = new SensorInstance(InstanceKey.ParentDevice, "Fan");
        }

        public override CoolerCustomModeSettings CustomModeSettings
        {
            get
            {
                CoolerCustomModeSettings settings = CurrentFanSettings.CustomModeSettings;
                // With no saved custom curve, the fallback is built from the Custom set points for
                // this device's Pid.
                return settings ?? CoolerCustomModeSettings.CreateFromSetPoints(AsetekCoolerProPoints.Custom[CurrentFanSettings.Sensor.ParentDevice.DeviceTypeInfo.Pid]);
            }
        }

        public override GroupSupportType GroupSupportType
        {
            // ReadWrite lets OnCopiedToSensors write group entries for this sensor into other
            // profiles.
            get { return GroupSupportType.ReadWrite; }
        }

        #region Implementation of IDoubleChartFanModel

        /// <summary>
        /// CorrectOutOfRangeValues clamps to these limits when settings are copied onto this
        /// sensor, e.g. a copied rpm of 4000 becomes 3000 and a percentage of 10 becomes 20.
        /// </summary>
        public override int MinPercentage
        {
            get { return 20; }
        }

        public override int MaxPercentage
        {
            get { return 100; }
        }

        /// <summary>
        /// Replaces the 500–4000 rpm chart range of the group base with a percent range, so
        /// RightTopPoint becomes (MaxTemperature, 100).
        /// </summary>
        public override int MaxChartValue
        {
            get { return 100; }
        }

        public override int MinChartValue
        {
            get { return 25; }
        }

        public override int MaxSpeed
        {
            get { return 3000; }
        }

        public override int MinSpeed
        {
            get { return 300; }
        }

        public override int MinTemperature
        {
            // Given in Celsius and converted to the unit in CurrentTemperatureType on each read.
            get { return ConvertToCurrentTemperatureValue(20); }
        }

        public override int MaxTemperature
        {
            get { return ConvertToCurrentTemperatureValue(60); }
        }

        public override FanChartSensorPointsCollection DialogPointsCollection
        {
            get
            {
                string pid = CurrentFanSettings.Sensor.ParentDevice.DeviceTypeInfo.Pid;
                // Each preset mode builds a new collection on every read. Custom returns the edit
                // collection built by InternalResetDialogData. ZeroRpm, Fixed, FixedRpm and Max
                // fall to null, the same modes for which CurrentChartType shows a value history
                // instead of an interactive chart.
                switch (DialogFanMode)
                {
                    case ConfigurableFanMode.FanModeDefault:
                        return new FanChartSensorPointsCollection(AsetekCoolerProPoints.Default[pid], this, true);
                    case ConfigurableFanMode.FanModeQuiet:
                        return new FanChartSensorPointsCollection(AsetekCoolerProPoints.Quiet[pid], this, true);
                    case ConfigurableFanMode.FanModeBalanced:
                        return new FanChartSensorPointsCollection(AsetekCoolerProPoints.Balanced[pid], this, true);
                    case ConfigurableFanMode.FanModePerformance:
                        return new FanChartSensorPointsCollection(AsetekCoolerProPoints.Performance[pid], this, true);
                    case ConfigurableFanMode.FanModeCustom:
                        return CustomModePointsCollection;
                    default:
                        return null;

                }
            }
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.CustomProfiles; }
        }

        #endregion

        /// <summary>
        /// Returns the key built in the constructor.
        /// </summary>
        protected override SensorInstance GroupInstanceKey { get { return groupInstanceKey; } }

        public override ISensorViewModel GetDefaultGroup()
        {
            // The parent must be an AsetekCoolerProViewModel, or the cast yields null and the loop
            // throws. The first matching temperature sensor wins, and null is returned when the
            // view has none.
            foreach (ISensorViewModel sensor in (ParentDevice as AsetekCoolerProViewModel).SensorsCollection.GetView("Main"))
            {
                if (sensor is AsetekProTempSensorViewModel)
                    return sensor;
            }

            return null;
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            // Copying is allowed only onto sensors of this same type, and OnCopiedToSensors uses
            // this as its filter.
            return device is AsetekProFanSensorViewModel;
        }

        protected override void FillFanModes()
        {
            // Called from the base constructor before this class's constructor body runs. The list
            // order is the combobox order, and among these files only this list offers ZeroRpm.
            FanModes = new List<ComboboxItemBase<ConfigurableFanMode>>
                {
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Default"), ConfigurableFanMode.FanModeDefault),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.ZeroRpm"), ConfigurableFanMode.FanModeZeroRpm),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Quiet"), ConfigurableFanMode.FanModeQuiet),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Balanced"), ConfigurableFanMode.FanModeBalanced),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Performance"), ConfigurableFanMode.FanModePerformance),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Custom"), ConfigurableFanMode.FanModeCustom),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.FixedRpm"), ConfigurableFanMode.FanModeFixedRpm),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Fixed"), ConfigurableFanMode.FanModeFixed),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Max"), ConfigurableFanMode.FanModeMax)
                };
        }

        protected override void InternalSaveDialogData()
        {
            // The base save runs first so this sensor's own settings are stored before its group
            // is spread to the other sensors.
            base.InternalSaveDialogData();

            foreach (var sensor in (ParentDevice as AsetekCoolerProViewModel).SensorsCollection.GetView("Main"))
            {
                // Skips this sensor itself. Sensors of any type other than fan or LED color are
                // left unchanged.
                if (sensor != this)
                {
                    if (sensor is AsetekProFanSensorViewModel)
                    {
                        (sensor as AsetekProFanSensorViewModel).GroupSetting = GroupSetting;
                    }
                    else if (sensor is AsetekProLedColorSensorViewModel)
                    {
                        (sensor as AsetekProLedColorSensorViewModel).GroupSetting = GroupSetting;
                    }
                }                
            }
        }
    }
}
