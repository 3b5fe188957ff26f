/*
 * Builds the second cooler variant: it creates the four sensors the base class writes into, then
 * links the LED, fan and pump through AsetekCoolerMediator, and adds a command to store settings
 * on the device.
 */
using System.Reactive.Linq;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DataSerialization.AsetekCooler;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.Services.Interfaces;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors;
using CyvaVan.Core.ViewModels.Sensors.Mediators;

namespace CyvaVan.Core.ViewModels
{
    public class AsetekCoolerV2ViewModel : AsetekCoolerViewModelBase, ICanStoreSettings
    {
        public AsetekCoolerV2ViewModel(DeviceInstance instance, Services.IAppCommonServices appCommonServices) : 
            base(instance, appCommonServices)
        {
            // These assignments fill the protected properties that the base ProcessData writes
            // into, so they must be made before any data for this device is handled.
            this.Temperature = new TemperatureSensorViewModel(this, "Temp", CommonServices, -1, true);
            this.Fan = new ViewModels.Sensors.Fans.AsetekV2FanSensorViewModel(this, "Fan", CommonServices);
            this.Pump = new ViewModels.Sensors.Fans.AsetekPumpSensorViewModel(this, "Pump", CommonServices);
            // The fan is passed as IGroupChangeble; if the fan type did not implement it, the `as`
            // cast would pass null.
            this.Led = new ViewModels.Sensors.AsetekV2LedColorSensorViewModel(
                this,
                "LED", this.CommonServices, this.Fan as IGroupChangeble);

            // Registered after all sensors exist, so the mediator receives fully built objects.
            AsetekCoolerMediator.RegisterLed(this, this.Led);
            AsetekCoolerMediator.RegisterFan(this, this.Fan);
            AsetekCoolerMediator.RegisterPump(this, this.Pump);
        }

        public void StoreSettings()
        {
            // One store packet is built from this instance's key and sent through the shared data
            // service.
            var storeSettingsData = AsetekCommunicationDataHelper.CreateStoreSettingsData(this.InstanceKey);
            this.CommonServices.DataService.SendControlData(storeSettingsData);
        }
    }
}
