/*
 * Exposes a read-only AsetekProSensorID so an implementer can be identified by it.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public interface IAsetekProSensor
    {
        AsetekProSensorID SensorId { get; }
    }
}
