/*
 * Subscribes a cooling node to one fan sensor's changes, then pushes the fan's current state once
 * so the node starts in sync.
 */
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Reactive.Linq;
using CyvaVan.Core.ViewModels.Coolit;

namespace CyvaVan.Core.ViewModels.Sensors.Mediators
{
  static class CoolingNodeMediator
  {
    public static void RegisterFan(CoolingNodeViewModel vm, CoolingNodeFanSensorViewModel fan)
    {
      fan.SensorChangedObservable
         .Subscribe(arg =>
                    {
                      vm.UpdateFanState(fan);
                    });

      vm.UpdateFanState(fan);
    }
  }
}
