/*
 * Pump sensor for Asetek coolers that copies custom profiles only to other Asetek pump sensors. By
 * default it groups with the parent cooler's temperature sensor.
 */
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public class AsetekPumpSensorViewModel : ConfigurablePumpSensorViewModel
    {
        public AsetekPumpSensorViewModel(DeviceViewModelBase parent, string sensorName, IAppCommonServices appCommonServices)
            : base(parent, sensorName, appCommonServices)
        {
        }

        public override CopyConfigurationMode CopyConfigurationMode
        {
            get { return CopyConfigurationMode.CustomProfiles; }
        }

        public override bool CanCopyToSensor(ISensorViewModel device)
        {
            return device is AsetekPumpSensorViewModel;
        }

        public override ISensorViewModel GetDefaultGroup()
        {
            // The parent must be an AsetekCoolerViewModelBase. For any other parent the as cast
            // yields null, and this line throws NullReferenceException.
            return (ParentDevice as AsetekCoolerViewModelBase).TemperatureSensor;
        }
    }
}
