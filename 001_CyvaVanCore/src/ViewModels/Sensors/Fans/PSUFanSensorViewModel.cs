/*
 * Fan of a power supply, driven between 40 and 100 percent, with the chart using the same range.
 * It registers itself in the sensor pool and reports each sensor change to the PSU through
 * UpdateFanState. It offers four fan modes, and the chosen mode decides whether the dialog shows a
 * value history or an editable curve. Custom profiles can be copied, but only to other PSU fan
 * sensors.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using CyvaVan.Core.ViewModels.PSU;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class PSUFanSensorViewModel : ConfigurableCustomFanSensorViewModel
    {
        public PSUFanSensorViewModel(PSUDeviceViewModelBase psu, string sensorName, IAppCommonServices services, int orderNumber)
            : base(psu, sensorName, services, orderNumber)
        {
            // Each value pushed on SensorChangedObservable is forwarded to the owning PSU's
            // UpdateFanState.
            this.SensorChangedObservable.Subscribe(psu.UpdateFanState);
            this.RegisterInPool();
        }

        public override int MinPercentage
        {
            get
            {
                return 40;
            }
        }

        public override int MaxPercentage
        {
            get
            {
                return 100;
            }
        }

        public override int MaxChartValue
        {
            get
            {
                return 100;
            }
        }

        public override int MinChartValue
        {
            get
            {
                return 40;
            }
        }

        public override GroupSupportType GroupSupportType
        {
            get
            {
                return GroupSupportType.ReadWrite;
            }
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get
            {
                return CopyConfigurationMode.CustomProfiles;
            }
        }

        protected override FanPumpType FanPumpType
        {
            get
            {
                return FanPumpType.Unknown;
            }
        }

        public override ISensorViewModel GetDefaultGroup()
        {
            // The default group is the temperature sensor on the parent PSU's temperature-and-fan
            // page.
            return (this.ParentDevice as PSUDeviceViewModelBase).TempAndFanPage.TemperatureSensor;
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            return device is PSUFanSensorViewModel;
        }

        public override FanChartType CurrentChartType()
        {
            // Default, Fixed and Max show the value history; any other mode, which among the
            // listed options is only Custom, gets the interactive curve editor.
            if (this.DialogFanMode == ConfigurableFanMode.FanModeDefault
                || this.DialogFanMode == ConfigurableFanMode.FanModeFixed
                || this.DialogFanMode == ConfigurableFanMode.FanModeMax)
            {
                return FanChartType.ValueHistory;
            }
            else
            {
                return FanChartType.Interactive;
            }
        }

        protected override void FillFanModes()
        {
            // Lists four modes in this order, each labelled through the string provider by key.
            this.FanModes = new List<ComboboxItemBase<ConfigurableFanMode>>
            {
                new ComboboxItemBase<ConfigurableFanMode>(
                    this.AppServices.StringProvider.GetString("FanModeOptions.Default"),
                    ConfigurableFanMode.FanModeDefault),
                new ComboboxItemBase<ConfigurableFanMode>(
                    this.AppServices.StringProvider.GetString("FanModeOptions.Fixed"),
                    ConfigurableFanMode.FanModeFixed),
                new ComboboxItemBase<ConfigurableFanMode>(
                    this.AppServices.StringProvider.GetString("FanModeOptions.Custom"),
                    ConfigurableFanMode.FanModeCustom),
                new ComboboxItemBase<ConfigurableFanMode>(
                    this.AppServices.StringProvider.GetString("FanModeOptions.Max"),
                    ConfigurableFanMode.FanModeMax)
            };
        }
    }
}
