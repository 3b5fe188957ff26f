/*
 * Builds the view model for one cooler model. The constructor creates four sensor view models:
 * temperature, fan, pump and LED. Each one is bound to this device and the shared services. Only
 * the LED, fan and pump are then registered with a mediator keyed by this cooler; temperature is
 * not.
 */
namespace CyvaVan.Core.ViewModels
{
    using CyvaVan.Common.DevicesDefinitions.Common;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;
    using CyvaVan.Core.ViewModels.Sensors.Fans;
    using CyvaVan.Core.ViewModels.Sensors.Mediators;

    public class AsetekCoolerViewModel : AsetekCoolerViewModelBase
    {
        #region ==== Constructors ==========================================================

        public AsetekCoolerViewModel(DeviceInstance instance, IAppCommonServices appCommonServices)
            : base(instance, appCommonServices)
        {
            this.Temperature = new TemperatureSensorViewModel(this, "Temp", this.CommonServices, -1, true);
            this.Fan = new AsetekFanSensorViewModel(this, "Fan", this.CommonServices);
            this.Pump = new AsetekPumpSensorViewModel(this, "Pump", this.CommonServices);
            this.Led = new AsetekLedColorSensorViewModel(this, "LED", this.CommonServices);

            // Register Sensors with their interfaces
            AsetekCoolerMediator.RegisterLed(this, this.Led);
            AsetekCoolerMediator.RegisterFan(this, this.Fan);
            AsetekCoolerMediator.RegisterPump(this, this.Pump);
        }
        #endregion Constructors
    }
}
