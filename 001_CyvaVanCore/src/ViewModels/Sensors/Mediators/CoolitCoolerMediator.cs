/*
 * Links a Coolit cooler view model to its LED, fan and pump sensors. Each Register method
 * subscribes to the sensor's change stream, ignores the event argument and passes the sensor
 * itself to the update method. It then calls that update once so the cooler reflects the sensor at
 * once.
 */
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Reactive.Linq;
using CyvaVan.Core.ViewModels.Coolit;

namespace CyvaVan.Core.ViewModels.Sensors.Mediators
{
  class CoolitCoolerMediator
  {
    public static void RegisterLed(CoolitCoolerViewModel vm, CoolitLedColorSensorViewModel led)
    {
      led.SensorChangedObservable
         .Subscribe(
                    arg =>
                    {
                      vm.UpdateLedState(led);
                    });

      vm.UpdateLedState(led);
    }

    public static void RegisterFan(CoolitCoolerViewModel vm, CoolitFanSensorViewModel fan)
    {
      fan.SensorChangedObservable
         .Subscribe(
                    arg =>
                    {
                      vm.UpdateFanState(fan);
                    });

      vm.UpdateFanState(fan);
    }

    public static void RegisterPump(CoolitCoolerViewModel vm, CoolitPumpSensorViewModel pump)
    {
      pump.SensorChangedObservable
          .Subscribe(
                     arg =>
                     {
                       vm.UpdatePumpState(pump);
                     });

      vm.UpdatePumpState(pump);
    }
  }
}
