/*
 * Two label strings whose text matches SensorDefaultNames.Temperature and
 * SensorDefaultNames.FanSpeed.
 */
namespace CyvaVan.Common.DevicesDefinitions.Gpu
{
    public static class GpuSensorNames
    {
        public const string Temperature = "Temp";
        public const string Fan = "Fan";
    }
}
