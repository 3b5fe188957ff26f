/*
 * Short label strings shared as default sensor names. RmPsuCurrent and ProDeviceVoltage12v hold
 * the same text "12V", and Temperature and FanSpeed match GpuSensorNames, so a label alone cannot
 * tell them apart. Because these are const, C# copies the values into calling assemblies at build
 * time, so changing one means rebuilding those assemblies.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public static class SensorDefaultNames
    {
        public const string FanSpeed        = "Fan";
        public const string Pump            = "Pump";
        public const string Temperature     = "Temp";
        public const string Voltage         = "Volt";
        public const string Current         = "Cur";
        public const string Power           = "Pow";
        public const string Load            = "Load";
        public const string Led             = "LED";
        public const string RmPsuCurrent    = "12V";
        public const string ProDeviceVoltage3v  = "3.3V";
        public const string ProDeviceVoltage5v  = "5V";
        public const string ProDeviceVoltage12v  = "12V";
        public const string Color           = "Color";
        public const string Dimm            = "DIMM";
        public const string Airflow         = "Airflow RGB";
        public const string Chassis         = "Chassis RGB";
    }
}
