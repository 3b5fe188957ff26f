/*
 * Subscribes a lighting node to an LED sensor's changes and applies the sensor's current state
 * once at registration.
 */
using CyvaVan.Core.ViewModels.Coolit;
using System;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.Sensors.Mediators
{
  static class LightingNodeMediator
  {
    public static void RegisterLed(LightingNodeViewModel vm, CoolitLedColorSensorViewModel led)
    {
      led.SensorChangedObservable
         .Subscribe(
                    arg =>
                    {
                      vm.UpdateLedState(led);
                    });

      vm.UpdateLedState(led);
    }
  }
}
