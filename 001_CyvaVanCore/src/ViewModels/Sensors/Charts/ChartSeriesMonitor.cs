/*
 * Drives every registered chart series from a single one-second timer. Each tick calls
 * `UpdateState` on all registered aggregators.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Charts
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Linq;
    using CyvaVan.Core.Services;

    public class ChartSeriesMonitor : IChartsService
    {
        public const double UpdateItervalSeconds = 1;

        private readonly List<IChartDataAggregator> series = new List<IChartDataAggregator>();

        public ChartSeriesMonitor()
        {
            // Ticks are moved onto the dispatcher, so `UpdateState`, and the bound collections it
            // changes, run on the UI thread.
            Observable.Interval(TimeSpan.FromSeconds(UpdateItervalSeconds)).ObserveOnDispatcher().Subscribe(t => this.Update());
        }

        public void Register(IChartDataAggregator aggregator)
        {
            // Registering the same aggregator twice makes it update twice per tick; each
            // `Unregister` removes one entry.
            this.series.Add(aggregator);
        }

        public void Unregister(IChartDataAggregator aggregator)
        {
            this.series.Remove(aggregator);
        }

        private void Update()
        {
            // Registering or unregistering from inside an `UpdateState` call would change the list
            // during this loop and make the enumeration throw.
            foreach (var chart in this.series)
            {
                chart.UpdateState();
            }
        }
    }
}
