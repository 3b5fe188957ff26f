/*
 * Fan sensor for Asetek coolers with fixed limits: percentages run from 40 to 100 and the chart
 * axis from 25 to 100, so the chart starts below the lowest settable value. Settings are copied as
 * custom profiles, and only to other Asetek fan sensors, including the V2 subclass.
 */
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class AsetekFanSensorViewModel : ConfigurableCustomFanSensorViewModel 
    {
        public AsetekFanSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices) : base(parent, sensorName, appCommonServices)
        {
        }

        public override int MinPercentage
        {
            get { return 40; }
        }

        public override int MaxPercentage
        {
            get { return 100; }
        }

        public override int MaxChartValue
        {
            get { return 100; }
        }

        public override int MinChartValue
        {
            get { return 25; }
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.CustomProfiles; }
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            return device is AsetekFanSensorViewModel;
        }
    }
}
