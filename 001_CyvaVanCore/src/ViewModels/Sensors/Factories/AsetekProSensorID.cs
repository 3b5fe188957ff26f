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
                case AsetekCoolerProSensorType.Fan:
                case AsetekCoolerProSensorType.Fan2:
                    return $"{"Fan"} #{Index + 1}";
                case AsetekCoolerProSensorType.Pump:
                    return "Pump";
                case AsetekCoolerProSensorType.CoolantTemperature:
                    return "Temp";
                case AsetekCoolerProSensorType.LedColor:
                case AsetekCoolerProSensorType.LedNumber:
                    return "LED";
                default:
                    // Any other type falls back to its enum name.
                    return this.SensorType.ToString();
            }
        }
    }
}
