/*
 * Feeds a two-series power chart from the input and output power sensors and grows its Y axis to
 * fit. Each sensor pushes values into its own `SensorDataSeries`, which samples them on the chart
 * timer. The same values are also checked against the axis maximum.
 */
namespace CyvaVan.Core.ViewModels.PSU
{
    using System;
    using System.Collections.ObjectModel;
    using CyvaVan.Core.Services;
    using CyvaVan.Core.ViewModels.Sensors;
    using CyvaVan.Core.ViewModels.Sensors.Charts;
    using GalaSoft.MvvmLight;

    public class PSUPowerChartViewModel : ObservableObject
    {
        public const int YAxisDefaultMinimumValue = 0;
        /// <summary>
        /// The axis starts at 0 to 200 and grows in steps of 100.
        /// </summary>
        public const int YAxisDefaultMaximumValue = 200;
        public const int YAxisStep = 100;
        private readonly SensorDataSeries powerInAggregator;

        private readonly SensorDataSeries powerOutAggregator;

        private int currentYAxisMaximumValue = YAxisDefaultMaximumValue;

        public PSUPowerChartViewModel(PowerSensorViewModel powerInSensor, PowerSensorViewModel powerOutSensor, IAppCommonServices services)
        {
            this.powerInAggregator = new SensorDataSeries(services);
            this.powerOutAggregator = new SensorDataSeries(services);

            // The series only store the latest value; points appear when the charts service ticks.
            powerInSensor.OnValue.Subscribe(this.powerInAggregator.OnNextValue);
            powerOutSensor.OnValue.Subscribe(this.powerOutAggregator.OnNextValue);

            powerInSensor.OnValue.Subscribe(this.ProcessNextPowerValue);
            powerOutSensor.OnValue.Subscribe(this.ProcessNextPowerValue);
        }

        public ObservableCollection<SensorDataPoint> PowerInChartData => this.powerInAggregator.Data;

        public ObservableCollection<SensorDataPoint> PowerOutChartData => this.powerOutAggregator.Data;

        public int MinimumX => 0;

        /// <summary>
        /// 0 to 29 covers the 30 points a `SensorDataSeries` holds.
        /// </summary>
        public int MaximumX => 29;

        public int MinimumY => 0;

        public int MaximumY
        {
            get => this.currentYAxisMaximumValue;
            set => this.Set(ref this.currentYAxisMaximumValue, value);
        }

        private void ProcessNextPowerValue(double powerValue)
        {
            // Example: 450 against a maximum of 200 raises it to 300, 400, then 500, with a change
            // notification each step. The maximum never shrinks.
            while (powerValue > this.MaximumY)
            {
                this.MaximumY += YAxisStep;
            }
        }
    }
}
