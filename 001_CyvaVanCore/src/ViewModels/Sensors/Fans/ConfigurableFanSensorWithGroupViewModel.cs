/*
 * Generic step between the custom-curve fan sensor and device-specific fan sensors. It stores a
 * sensor id of a struct type and switches the chart to an rpm scale. Derived classes get a mode
 * list that adds FixedRpm and a chart whose lower-left corner is pinned at (0, 0).
 */
using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.Sensors.Factories;
using GalaSoft.MvvmLight.Messaging;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public abstract class ConfigurableFanSensorWithGroupViewModel<T> : ConfigurableCustomFanSensorViewModel, IDoubleChartFanModel
        where T : struct
    {
        protected ConfigurableFanSensorWithGroupViewModel(T sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices)
        {
            // Set once here, and the private setter keeps it fixed afterward.
            SensorId = sensorId;
            // Replaces the percent unit set by the base constructor. A derived constructor can
            // switch it again, as AsetekProFanSensorViewModel does.
            YAxisMeasurementUnitKey = appCommonServices.StringProvider.GetString("MeasurementUnit.rpm");
        }

        public T SensorId { get; private set; }

        public override int MaxChartValue
        {
            // Rpm scale of 500–4000, so RightTopPoint is (MaxTemperature, 4000) unless a subclass
            // overrides it.
            get { return 4000; }
        }

        public override int MinChartValue
        {
            get { return 500; }
        }
        public override FanSensorChartDataPoint LeftBottomPoint
        {
            // Pinned at the origin instead of (MinTemperature, MinChartValue), so it does not
            // follow the temperature unit.
            get { return new FanSensorChartDataPoint(0, 0); }
        }

        public override FanSensorChartDataPoint RightTopPoint
        {
            get
            {
                // Same formula as the base, now read with this class's chart top.
                return new FanSensorChartDataPoint(MaxTemperature, MaxChartValue);
            }
        }

        protected override void FillFanModes()
        {
            // Eight modes: the custom-curve list plus FixedRpm. The base constructor calls this
            // before this class's constructor body runs.
            FanModes = new List<ComboboxItemBase<ConfigurableFanMode>>
                {
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Default"), ConfigurableFanMode.FanModeDefault),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Quiet"), ConfigurableFanMode.FanModeQuiet),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Balanced"), ConfigurableFanMode.FanModeBalanced),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Performance"), ConfigurableFanMode.FanModePerformance),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Custom"), ConfigurableFanMode.FanModeCustom),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Fixed"), ConfigurableFanMode.FanModeFixed),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.FixedRpm"), ConfigurableFanMode.FanModeFixedRpm),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Max"), ConfigurableFanMode.FanModeMax)
                };
        }
    }
}
