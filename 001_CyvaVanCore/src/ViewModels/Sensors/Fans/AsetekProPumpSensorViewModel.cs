/*
 * A configurable pump sensor view model bound to an AsetekPro sensor id. It reports its pump type
 * to the base class and copies only custom profiles. It accepts copy targets only of its own type
 * and offers three fan modes, with labels from the string provider.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    using System.Collections.Generic;

    using Common.Shared.Settings;
    using Common.Shared.Utils;

    using CyvaVan.Core.Services;
    using CyvaVan.Core.Utils;
    using CyvaVan.Core.ViewModels.Sensors.Factories;

    public class AsetekProPumpSensorViewModel : ConfigurablePumpSensorViewModel, IAsetekProSensor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AsetekProPumpSensorViewModel"/> class.
        /// </summary>
        /// <param name="sensorId">The sensor id.</param>
        /// <param name="parent">The viewModel parent.</param>
        /// <param name="sensorName">Name of the viewModel.</param>
        public AsetekProPumpSensorViewModel(AsetekProSensorID sensorId, DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices)
        {
            // Set after the base constructor has run, so any base-constructor code that reads
            // SensorId would see its default value.
            this.SensorId = sensorId;
        }

        public AsetekProSensorID SensorId { get; private set; }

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
                return FanPumpType.AsetekProPump;
            }
        }

        /// <summary>
        /// Copying is allowed only to this class or a subclass; other configurable pump sensors are
        /// refused.
        /// </summary>
        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            return device is AsetekProPumpSensorViewModel;
        }

        protected override void FillFanModes()
        {
            // Replaces FanModes with a fresh list on each call; the combobox items follow this
            // order: quiet, balanced, performance.
            this.FanModes = new List<ComboboxItemBase<ConfigurableFanMode>>
                                {
                                    new ComboboxItemBase<ConfigurableFanMode>(
                                        this.AppServices.StringProvider.GetString("FanModeOptions.Quiet"), ConfigurableFanMode.FanModeQuiet), 
                                    new ComboboxItemBase<ConfigurableFanMode>(
                                        this.AppServices.StringProvider.GetString("FanModeOptions.Balanced"), ConfigurableFanMode.FanModeBalanced), 
                                    new ComboboxItemBase<ConfigurableFanMode>(
                                        this.AppServices.StringProvider.GetString("FanModeOptions.Performance"), ConfigurableFanMode.FanModePerformance)
                                };
        }
    }
}
