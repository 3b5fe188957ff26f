/*
 * Declares a single setting, read through a method: whether storage monitoring is disabled.
 */
namespace CyvaVan.Common.Shared
{
    public interface IHddMonitoringSettings
    {
        bool DisableStorageMonitoring();
    }
}
