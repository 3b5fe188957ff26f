/*
 * Pump variant of the configurable fan sensor. It offers only Quiet and Performance, stores
 * settings under the Asetek pump type, shows the pump label, and keeps its group read only.
 */
using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.Services;
using CyvaVan.Core.Utils;
using GalaSoft.MvvmLight.Messaging;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class ConfigurablePumpSensorViewModel : ConfigurableFanSensorViewModel 
    {
        public ConfigurablePumpSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices)
        {
            // Registers after the base constructor has filled the two-mode list.
            RegisterInPool();
        }
        public override string TypeLabel
        {
            get
            {
                return AppServices.StringProvider.GetString("SensorLabel.Pump");
            }
        }

        public override GroupSupportType GroupSupportType
        {
            // ReadOnly keeps OnCopiedToSensors from writing group entries for pumps into other
            // profiles.
            get { return GroupSupportType.ReadOnly; }
        }

        protected override FanPumpType FanPumpType
        {
            get { return FanPumpType.AsetekPump; }
        }
        protected override void InternalResetDialogData()
        {
            base.InternalResetDialogData();

            // Default is not in this sensor's mode list, so a saved or fresh Default is shown as
            // Quiet and stored as Quiet on the next save.
            if(DialogFanMode == ConfigurableFanMode.FanModeDefault)
                DialogFanMode = ConfigurableFanMode.FanModeQuiet;
        }

        protected override void FillFanModes()
        {
            // Only these two modes are offered, and the reset changes no saved mode other than
            // Default.
            FanModes = new List<ComboboxItemBase<ConfigurableFanMode>>
                {
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Quiet"), ConfigurableFanMode.FanModeQuiet),
                    new ComboboxItemBase<ConfigurableFanMode>(AppServices.StringProvider.GetString("FanModeOptions.Performance"), ConfigurableFanMode.FanModePerformance)
                };
        }
    }
}
