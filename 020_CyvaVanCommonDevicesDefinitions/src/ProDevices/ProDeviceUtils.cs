/*
 * Builds the display name for a pro-device sensor from its type and the index arguments that type
 * uses; the other indexes are ignored.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

namespace CyvaVan.Common.DevicesDefinitions.ProDevices
{
    public static class ProDeviceUtils
    {
        public static string GetSensorName(ProDeviceSensorType sensorType,
            ProDeviceFanIndexType fanIndex = ProDeviceFanIndexType.Index0,
            ProDeviceTempIndexType tempIndex = ProDeviceTempIndexType.Index0,
            ProDeviceVoltageIndexType voltageIndex = ProDeviceVoltageIndexType.Voltage3V,
            ProDeviceLedStripIndexType ledIndex = ProDeviceLedStripIndexType.Index0,
            byte ledGroupIndex = 0)
        {
            string result = string.Empty;
            switch (sensorType)
            {
                // Firmware and bootloader versions, and the four state-type sensors further down,
                // have no name and give an empty string.
                case ProDeviceSensorType.FirmwareVersion:
                    return string.Empty;
                case ProDeviceSensorType.BootloaderVersion:
                    return string.Empty;
                case ProDeviceSensorType.FanPower:
                case ProDeviceSensorType.FanSpeed:
                    // Indexes are shown one-based: an index whose value is 0 becomes "Fan #1".
                    result = string.Format("{0} #{1}", "Fan", (int)fanIndex + 1);
                    break;
                case ProDeviceSensorType.Temperature:
                    result = string.Format("{0} #{1}", "Temp", (int)tempIndex + 1);
                    break;
                case ProDeviceSensorType.LedStrip:
                    result = string.Format("{0} #{1}", "LED", (int)ledIndex + 1);
                    break;
                case ProDeviceSensorType.LedColor:
                    // Uses both the strip index and the group, each plus one: ledIndex value 1
                    // with group 2 gives "Color #2-3".
                    result = string.Format("{0} #{1}-{2}", "Color", (int)ledIndex + 1, ledGroupIndex + 1);
                    break;
                case ProDeviceSensorType.Voltage:
                    // Three separate checks; a voltage index that matches none of them leaves the
                    // result empty.
                    if (voltageIndex == ProDeviceVoltageIndexType.Voltage3V)
                        result = "3.3V";

                    if (voltageIndex == ProDeviceVoltageIndexType.Voltage5V)
                        result = "5V";

                    if (voltageIndex == ProDeviceVoltageIndexType.Voltage12V)
                        result = "12V";
                    break;
                case ProDeviceSensorType.Protocol:
                case ProDeviceSensorType.FansState:
                case ProDeviceSensorType.ConnectionState:
                case ProDeviceSensorType.TempState:
                    break;

                // A sensor type not listed above throws ArgumentOutOfRangeException, so a newly
                // added type needs a case here.
                default:
                    throw new ArgumentOutOfRangeException("sensorType");
            }

            return result;
        }
    }
}
