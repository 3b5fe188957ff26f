/*
 * Lists two scale kinds. Regular is zero, so it is the default value.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    public enum SensorUnitScaleType
    {
        Regular,
        Inverse
    }
}
