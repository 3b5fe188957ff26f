/*
 * Defines the fan sensors of a Coolit cooler with a fixed duty range of 40 to 100 percent and a
 * speed and chart range of 500 to 4000. The custom curve falls back to built-in set points when
 * none is saved. In custom mode the dialog shows an interactive chart over editable points; other
 * modes show value history with no points. A fan groups by default with its cooler's first
 * temperature sensor, while the cooling-node variant groups with the CPU temperature and reports a
 * different pump type.
 */
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.Shared.Logger;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class CoolitFanSensorViewModel
        : ConfigurableFanSensorWithGroupViewModel<CoolitSensorID>, ICoolitSensor
    {
        public CoolitFanSensorViewModel(CoolitSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(sensorId, parent, sensorName, appCommonServices)
        {
        }

        public override int MaxPercentage
        {
            get { return 100; }
        }

        public override int MinPercentage
        {
            get { return 40; }
        }

        public override int MaxSpeed
        {
            get { return 4000; }
        }

        public override int MinSpeed
        {
            get { return 500; }
        }

        public override int MaxChartValue
        {
            get { return 4000; }
        }

        public override int MinChartValue
        {
            get { return 500; }
        }

        public override FanSensorChartDataPoint LeftBottomPoint
        {
            get { return new FanSensorChartDataPoint(0, 0); }
        }

        public override FanSensorChartDataPoint RightTopPoint
        {
            // The chart runs from the origin to (MaxTemperature, 4000), so its speed axis starts
            // at 0 even though MinSpeed is 500.
            get { return new FanSensorChartDataPoint(MaxTemperature, MaxChartValue); }
        }

        public override FanChartSensorPointsCollection DialogPointsCollection
        {
            // Outside custom mode this is null, so the dialog has no points to edit.
            get { return this.DialogFanMode == ConfigurableFanMode.FanModeCustom ? CustomModePointsCollection : null; }
        }

        public override CoolerCustomModeSettings CustomModeSettings
        {
            get
            {
                // Saved custom settings win. Without them, defaults are built from
                // CoolitCoolerPoints.Custom on each read, so every read returns a new object.
                var customModeSettings = this.CurrentFanSettings.CustomModeSettings
                    ?? CoolerCustomModeSettings.CreateFromSetPoints(CoolitCoolerPoints.Custom);
                return customModeSettings;
            }
        }

        public override GroupSupportType GroupSupportType
        {
            get { return GroupSupportType.ReadWrite; }
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.CustomProfiles; }
        }

        protected override FanPumpType FanPumpType
        {
            get { return FanPumpType.CoolitFan; }
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            // The is test also accepts CoolingNodeFanSensorViewModel, so configuration can be
            // copied between both fan kinds.
            return device is CoolitFanSensorViewModel;
        }

        public override FanChartType CurrentChartType()
        {
            return this.DialogFanMode == ConfigurableFanMode.FanModeCustom ?
                FanChartType.Interactive :
                FanChartType.ValueHistory;
        }

        public override ISensorViewModel GetDefaultGroup()
        {
            // Returns null when the parent cooler has no temperature sensor.
            return (this.ParentDevice as CoolitCoolerViewModel).Sensors.OfType<TemperatureSensorViewModel>().FirstOrDefault();
        }
    }

    public class CoolingNodeFanSensorViewModel : CoolitFanSensorViewModel
    {
        public CoolingNodeFanSensorViewModel(CoolitSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(sensorId, parent, sensorName, appCommonServices)
        {
        }

        public override GroupSupportType GroupSupportType
        {
            get { return GroupSupportType.ReadWrite; }
        }

        protected override FanPumpType FanPumpType
        {
            get { return FanPumpType.CoolingNodeFanPump; }
        }

        public override ISensorViewModel GetDefaultGroup()
        {
            return GetCpuTemp();
        }
    }

}
