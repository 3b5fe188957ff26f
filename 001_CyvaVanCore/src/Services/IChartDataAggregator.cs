/*
 * Declares a disposable chart aggregator whose state UpdateState refreshes.
 */
using System;

namespace CyvaVan.Core.Services
{
    public interface IChartDataAggregator : IDisposable
    {
        void UpdateState();
    }
}
