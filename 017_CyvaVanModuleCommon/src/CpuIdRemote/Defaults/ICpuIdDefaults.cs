/*
 * Contract for a provider of numeric sensor-class and device-class codes, plus IsDefined checks
 * for each numeric type.
 */
namespace CyvaVan.Module.Common.CpuIdRemote.Defaults {
    public interface ICpuIdDefaults {
        int SensorClassFan { get; }

        int SensorClassFanPwm { get; }

        int SensorClassTemperature { get; }

        int SensorClassVoltage { get; }

        int SensorClassUtilization { get; }

        int SensorClassLevel { get; }

        uint ClassDeviceProcessor { get; }

        uint ClassDeviceDrive { get; }

        uint ClassDeviceMainboard { get; }

        uint ClassDeviceBattery { get; }

        uint ClassDeviceDisplayAdapter { get; }

        uint ClassDeviceMemoryModule { get; }

        /// <summary>
        /// There is one IsDefined overload per numeric type, so callers pass a reading without
        /// casting; what counts as defined is left to the implementer.
        /// </summary>
        bool IsDefined(float value);
        bool IsDefined(double value);
        bool IsDefined(int value);
        bool IsDefined(uint value);
        bool IsDefined(short value);
        bool IsDefined(ushort value);
        bool IsDefined(sbyte value);
        bool IsDefined(byte value);
    }
}
