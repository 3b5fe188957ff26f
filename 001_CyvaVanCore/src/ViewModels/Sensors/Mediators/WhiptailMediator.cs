/*
 * Links a Whiptail view model to its LED and fan sensors. Each Register method subscribes the view
 * model's update to the sensor's change stream and runs that update once immediately, so the state
 * is current before the first change arrives.
 */
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.Sensors.Mediators
{
  static class WhiptailMediator
  {
    public static void RegisterLed(WhiptailViewModel vm, CoolitLedColorSensorViewModel led)
    {
      led.SensorChangedObservable
         .Subscribe(
                    arg =>
                    {
                      vm.UpdateLedState(led);
                    });

      vm.UpdateLedState(led);
    }

    public static void RegisterFan(WhiptailViewModel vm, WhiptailFanSensorViewModel fan)
    {
      fan.SensorChangedObservable
         .Subscribe(
                    arg =>
                    {
                      vm.UpdateFanState(fan);
                    });

      vm.UpdateFanState(fan);
    }
  }
}
