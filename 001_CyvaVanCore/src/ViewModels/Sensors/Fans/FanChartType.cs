/*
 * Lists fan chart kinds. None comes last, so the default value is ValueHistory, not None.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Fans
{
    public enum FanChartType
    {
        ValueHistory,
        Interactive,
        None
    }
}
