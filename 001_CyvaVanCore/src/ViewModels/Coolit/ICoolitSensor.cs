/*
 * Exposes a read-only CoolitSensorID so an implementer can be identified by it.
 */
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.Coolit
{
    public interface ICoolitSensor
    {
        CoolitSensorID SensorId { get; }        
    }
}
