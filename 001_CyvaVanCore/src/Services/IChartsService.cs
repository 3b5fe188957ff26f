/*
 * Declares adding and removing chart aggregators from a shared charts service.
 */
namespace CyvaVan.Core.Services
{
    public interface IChartsService
    {
        void Register(IChartDataAggregator chart);

        void Unregister(IChartDataAggregator chart);
    }
}
