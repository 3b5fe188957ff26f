/*
 * Builds the summary page of a power supply: input voltage, input and output power, a power chart
 * and efficiency. The voltage sensor is kept out of the sensor pool, while the two power sensors
 * register with order numbers 2 and 3. Both power sensors feed the chart and the efficiency
 * calculation through their `OnValue` streams.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using System;
    using System.Reactive.Linq;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;

    public class PSUMainPageViewModel : PSUPageViewModelBase
    {
        public PSUMainPageViewModel(PSUDeviceViewModelBase parentDevice, string nameKey, IAppCommonServices appCommonServices)
            : base(parentDevice, nameKey)
        {
            // Named from the page's own title key, with order number -1 and no pool registration.
            this.VoltageSensor = new PsuVoltageSensorViewModel(
                parentDevice,
                appCommonServices,
                appCommonServices.StringProvider.GetString(nameKey),
                registerPool: false,
                orderNumber: -1);
            this.PowerInSensor = new PowerSensorViewModel(
                parentDevice,
                appCommonServices,
                appCommonServices.StringProvider.GetString("PSUTile.PowerIn"),
                registerInPool: true,
                sensorOrderNumber: 2);
            this.PowerOutSensor = new PowerSensorViewModel(
                parentDevice,
                appCommonServices,
                appCommonServices.StringProvider.GetString("PSUTile.PowerOut"),
                registerInPool: true,
                sensorOrderNumber: 3);
            this.PowerChart = new PSUPowerChartViewModel(this.PowerInSensor, this.PowerOutSensor, appCommonServices);
            this.EfficiencySensor = new EfficiencySensorViewModel(parentDevice, appCommonServices.StringProvider.GetString("PSUTile.Efficiency"), appCommonServices);

            // Both subscriptions run the same recalculation, so efficiency is refreshed whenever
            // either power value arrives.
            this.PowerInSensor.OnValue.Subscribe(this.ProcessNextPowerValue);
            this.PowerOutSensor.OnValue.Subscribe(this.ProcessNextPowerValue);
        }

        public VoltageSensorViewModel VoltageSensor { get; private set; }

        public PowerSensorViewModel PowerInSensor { get; private set; }

        public PowerSensorViewModel PowerOutSensor { get; private set; }

        public PSUPowerChartViewModel PowerChart { get; private set; }

        public EfficiencySensorViewModel EfficiencySensor { get; private set; }

        /// <summary>
        /// The argument is ignored. Both sensors' current values are read, so the result does not
        /// depend on which sensor fired.
        /// </summary>
        private void ProcessNextPowerValue(double powerValue)
        {
            double powerIn = this.PowerInSensor.Value;
            // Example: input 200 and output 180 give 90. An input below 0.001 in absolute value
            // gives 0 instead of dividing by it.
            this.EfficiencySensor.Value = Math.Abs(powerIn) < 0.001 ? 0 : (this.PowerOutSensor.Value / powerIn) * 100d;
        }
    }
}
