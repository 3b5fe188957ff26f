/*
 * Builds the temperature and fan page of a power supply. It refreshes the fan sensor when a
 * profile change is reported.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;
    using CyvaVan.Core.ViewModels.Sensors.Fans;

    public class PSUTempAndFanPageViewModel : PSUPageViewModelBase, IReactProfileChanging
    {
        public PSUTempAndFanPageViewModel(PSUDeviceViewModelBase parentDevice, IAppCommonServices appCommonServices)
            : base(parentDevice, "PSUExpandedTileTitle.TempAndFan")
        {
            // Order numbers 13 and 14 follow the output rails' blocks, which end at 10 plus the
            // sensor type offset.
            this.TemperatureSensor = new TemperatureSensorViewModel(parentDevice, "Temp", appCommonServices, 13, true);
            this.FanSensor = new PSUFanSensorViewModel(parentDevice, "Fan", appCommonServices, 14);
        }

        public TemperatureSensorViewModel TemperatureSensor { get; private set; }

        public PSUFanSensorViewModel FanSensor { get; private set; }

        /// <summary>
        /// The profile argument is ignored; the fan sensor is only asked to re-announce its state.
        /// </summary>
        public void OnProfileChange(string s)
        {
            this.FanSensor.NotificateSensorChanged();
        }
    }
}
