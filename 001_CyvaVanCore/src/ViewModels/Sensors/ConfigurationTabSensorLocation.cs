/*
 * Lists where a sensor is on the configuration tab. List is zero and so the default.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    public enum ConfigurationTabSensorLocation
    {
        List,
        Canvas,
        InDrag
    }
}
