using System;

namespace CyvaVan.Service.CpuIdRemote.Sdk.NativeWrapper.Defaults
{
    /// <summary>
    /// Defaults of SDK used in public contract. 
    /// </summary>
    public interface ISdkDefaults
    {
        /// <summary>
        /// Sensor class Fan.
        /// </summary>
        int SensorClassFan { get; }

        /// <summary>
        /// Sensor class Fan Pwm.
        /// </summary>
        int SensorClassFanPwm { get; }

        /// <summary>
        /// Sensor class Temperature.
        /// </summary>
        int SensorClassTemperature { get; }

        /// <summary>
        /// Sensor class Voltage.
        /// </summary>
        int SensorClassVoltage { get; }

        /// <summary>
        /// Sensor class Utilization.
        /// </summary>
        int SensorClassUtilization { get; }

        /// <summary>
        /// Sensor class Level.
        /// </summary>
        int SensorClassLevel { get; }

        /// <summary>
        /// Device class Processor.
        /// </summary>
        uint ClassDeviceProcessor { get; }

        /// <summary>
        /// Device class Drive.
        /// </summary>
        uint ClassDeviceDrive { get; }

        /// <summary>
        /// Device class Mainboard.
        /// </summary>
        uint ClassDeviceMainboard { get; }

        /// <summary>
        /// Device class Battery.
        /// </summary>
        uint ClassDeviceBattery { get; }

        /// <summary>
        /// Device class DisplayAdapter.
        /// </summary>
        uint ClassDeviceDisplayAdapter { get; }

        /// <summary>
        /// Device class MemoryModule.
        /// </summary>
        uint ClassDeviceMemoryModule { get; }

        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(float value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(double value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(int value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(uint value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(short value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(ushort value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(sbyte value);


        /// <summary>
        /// Determines whether the specified value is defined.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>System.Boolean.</returns>
        bool IsDefined(byte value);

    }
}
