/*
 * Maps a pro-device voltage index to the matching voltage sensor type. Only the 3V, 5V and 12V
 * indices are mapped, and any other value throws NotImplementedException.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using System;

namespace CyvaVan.DeviceCache.Items.Sensors.Extensions
{
    public static class SensorTypeExt
    {
        public static SensorType ToSensorType(this ProDeviceVoltageIndexType barbudaVoltage)
        {
            switch (barbudaVoltage)
            {
                case ProDeviceVoltageIndexType.Voltage3V:
                    return SensorType.Voltage3V;
                case ProDeviceVoltageIndexType.Voltage5V:
                    return SensorType.Voltage5V;
                case ProDeviceVoltageIndexType.Voltage12V:
                    return SensorType.Voltage12V;
            }

            throw new NotImplementedException();
        }
    }
}
