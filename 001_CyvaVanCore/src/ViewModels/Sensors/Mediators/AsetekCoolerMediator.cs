/*
 * Wires an Asetek cooler view model to its LED, pump and fan sensors by subscribing the matching
 * update method to each sensor's change stream. The cooler is updated only when a change is
 * published, not at registration.
 */
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.Sensors.Mediators
{
  class AsetekCoolerMediator
  {
    public static void RegisterLed(AsetekCoolerViewModelBase vm, AsetekLedColorSensorViewModel led)
    {
      led.SensorChangedObservable
         .Subscribe(vm.UpdateLedState);
    }

    public static void RegisterPump(AsetekCoolerViewModelBase vm, AsetekPumpSensorViewModel pump)
    {
      pump.SensorChangedObservable
          .Subscribe(vm.UpdatePumpState);
    }

    public static void RegisterFan(AsetekCoolerViewModelBase vm, AsetekFanSensorViewModel fan)
    {
      fan.SensorChangedObservable
         .Subscribe(vm.UpdateFanState);
    }
  }
}
