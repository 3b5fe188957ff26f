/*
 * Keeps a rolling 30-point series of a sensor's values, sampled once per charts-service tick.
 * `OnNextValue` only records the latest value. `UpdateState`, called by the service, turns it into
 * a point: it appends until 30 points exist and then scrolls. Construction registers with the
 * service and `Dispose` unregisters.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Charts
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using CyvaVan.Core.Services;
    using GalaSoft.MvvmLight;

    public class SensorDataSeries : ObservableObject, IChartDataAggregator, IDisposable
    {
        public const int PointsCount = 30;

        private readonly IChartsService service;

        /// <summary>
        /// Null until the first value arrives and again after `ResetData`; while null, ticks add
        /// nothing.
        /// </summary>
        private double? lastValue;
        private double currentValue;

        public SensorDataSeries(IAppCommonServices services)
        {
            this.Data = new ObservableCollection<SensorDataPoint>();
            this.service = services.ChartsService;
            this.service.Register(this);
        }

        public ObservableCollection<SensorDataPoint> Data { get; private set; }

        public double? LastValue
        {
            get { return this.lastValue; }
            private set { this.lastValue = value; }
        }

        public double CurrentValue
        {
            get => this.currentValue;
            set => this.Set(ref this.currentValue, value);
        }

        /// <summary>
        /// Values arriving between ticks overwrite each other, so only the last one per tick is
        /// charted.
        /// </summary>
        public void OnNextValue(double value)
        {
            this.LastValue = value;
        }

        public void UpdateState()
        {
            // Once a value has arrived it is charted again on every tick, even if no new value
            // came.
            if (this.LastValue != null)
            {
                var value = this.LastValue.Value;
                this.CurrentValue = value;
                // The first 30 ticks append points with X values 0 through 29. After that the
                // point objects stay fixed and only their Y values move.
                if (this.Data.Count == PointsCount)
                {
                    this.ShiftData(value);
                }
                else
                {
                    this.Data.Add(new SensorDataPoint(this.Data.Count, value));
                }
            }
        }

        public void Dispose()
        {
            this.service.Unregister(this);
        }

        public void ResetData()
        {
            this.Data.Clear();
            this.LastValue = null;
        }

        /// <summary>
        /// Example: Y values [a, b, c, ..., z] become [b, c, ..., z, new], while every point keeps
        /// its X.
        /// </summary>
        private void ShiftData(double newValue)
        {
            for (var i = 1; i < this.Data.Count; i++)
            {
                this.Data[i - 1].Y = this.Data[i].Y;
            }

            this.Data.Last().Y = newValue;
        }
    }
}
