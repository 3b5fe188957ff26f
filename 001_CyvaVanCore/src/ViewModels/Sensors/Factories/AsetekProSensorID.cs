/*
 * Identifies an Asetek Pro sensor by its type plus a byte index and gives it a short display
 * label.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;

namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    public struct AsetekProSensorID
    {
        public AsetekProSensorID(AsetekCoolerProSensorType sensorType, byte index = 0) : this()
        {
            this.SensorType = sensorType;
            Index = index;
        }

        public AsetekCoolerProSensorType SensorType { get; set; }

        public byte Index { get; set; }

        public override string ToString()
        {
            switch (this.SensorType)
            {
                case AsetekCoolerProSensorType.FanRpm:
                    // The label is one-based, so Index 0 prints "Fan #1".
                    return $"{"Fan"} #{Index + 1}";
                case AsetekCoolerProSensorType.PumpRpm:
                    return "Pump";
                case AsetekCoolerProSensorType.Temperature:
                    return "Temp";
                case AsetekCoolerProSensorType.LedColor:
                // Both LED types share one label. Unlisted types fall back to the enum name.
                case AsetekCoolerProSensorType.Led:
                    return "LED";
                default:
                    return this.SensorType.ToString();
            }
        }
    }
}
