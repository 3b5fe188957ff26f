/*
 * Exposes a read-only ProDeviceSensorID so an implementer can be identified by it.
 */
using CyvaVan.Core.ViewModels.Sensors.Factories;

namespace CyvaVan.Core.ViewModels.BarbudaAntigua.Barbuda
{
    public interface IProDeviceSensor
    {
        ProDeviceSensorID SensorId { get; }        
    }
}
