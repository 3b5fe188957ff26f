/*
 * Routes a sensor to the mediator that links it to its parent device view model. The choice
 * depends on the sensor's type and, for cooling node fans and LEDs, on the parent's product id.
 * Nothing is registered when the parent is not the expected type or the sensor matches no branch.
 */
using CyvaVan.Core.ViewModels.Coolit;
using CyvaVan.Core.ViewModels.Sensors.Fans;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace CyvaVan.Core.ViewModels.Sensors.Mediators
{
  static class CoolitMediatorHelper
  {
    public static void RegisterSensor(ISensorViewModel sensor)
    {
      // Cooling node fans are registered only for the three listed product ids.
      if (sensor is CoolingNodeFanSensorViewModel)
      {
        var pid = sensor.ParentDevice.InstanceKey.DeviceTypeInfo.Pid;
        var devices = new[] { "0c0438", "0c0437", "0c043a" };
        if (devices.Contains(pid))
        {
          CoolingNodeViewModel model = sensor.ParentDevice as CoolingNodeViewModel;
          if (model != null)
          {
            CoolingNodeMediator.RegisterFan(model, (CoolingNodeFanSensorViewModel)sensor);
          }
        }
      }
      else if (sensor is WhiptailFanSensorViewModel)
      {
        var whiptailViewModel = sensor.ParentDevice as WhiptailViewModel;
        if (whiptailViewModel != null)
        {
          WhiptailMediator.RegisterFan(whiptailViewModel, (WhiptailFanSensorViewModel)sensor);
        }
      }
      else if (sensor is CoolitFanSensorViewModel)
      {
        var model = sensor.ParentDevice as CoolitCoolerViewModel;
        if (model != null)
        {
          CoolitCoolerMediator.RegisterFan(model, (CoolitFanSensorViewModel)sensor);
        }
      }
      else if (sensor is CoolitPumpSensorViewModel)
      {
        var model = sensor.ParentDevice as CoolitCoolerViewModel;
        if (model != null)
        {
          CoolitCoolerMediator.RegisterPump(model, (CoolitPumpSensorViewModel)sensor);
        }
      }
      else if (sensor is CoolitLedColorSensorViewModel)
      {
        var pid = sensor.ParentDevice.InstanceKey.DeviceTypeInfo.Pid;
        // LEDs are routed by product id: one id goes to a Whiptail parent, one to a lighting node,
        // and any other id to a Coolit cooler.
        switch (pid)
        {
          case "0c043d":
            var viewModel = sensor.ParentDevice as WhiptailViewModel;
            if (viewModel != null)
            {
              WhiptailMediator.RegisterLed(viewModel, (CoolitLedColorSensorViewModel)sensor);
            }

            break;
          case "0c0439":
            var lightingViewModel = sensor.ParentDevice as LightingNodeViewModel;
            if (lightingViewModel != null)
            {
              LightingNodeMediator.RegisterLed(lightingViewModel, (CoolitLedColorSensorViewModel)sensor);
            }

            break;
          default:
            var model = sensor.ParentDevice as CoolitCoolerViewModel;
            if (model != null)
            {
              CoolitCoolerMediator.RegisterLed(model, (CoolitLedColorSensorViewModel)sensor);
            }

            break;
        }
      }
    }
  }
}
