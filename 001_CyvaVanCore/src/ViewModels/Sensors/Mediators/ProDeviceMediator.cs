/*
 * Keeps a pro device view model in step with one fan sensor. Each published change, and the
 * registration call itself, runs UpdateFanState with that fan.
 */
using CyvaVan.Core.ViewModels.ProDevices;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.Sensors.Mediators
{
  public class ProDeviceMediator
  {
    public static void RegisterFan(ProDeviceDeviceViewModel vm, ProDeviceFanSensorViewModel fan)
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
