/*
 * Read side of a fan device: whole-device state arrays for fans and temperature sensors, plus
 * per-index queries for speed, power, temperature, voltage and detection type. Speed comes back as
 * a 16-bit value and power as one byte.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using System;

namespace CyvaVan.Module.ProDevices.Common.FanDevice
{
    internal interface IProFanDeviceDataReader : IProDeviceDataReader
    {
        ProDeviceFanStateCode[] ReadFanState();
        UInt16 ReadFanSpeed(ProDeviceFanIndexType index);
        Byte ReadFanPower(ProDeviceFanIndexType index);
        ProDeviceTempStateCode[] ReadTempState();
        double ReadTempValue(ProDeviceTempIndexType index);
        double ReadVoltageValue(ProDeviceVoltageIndexType index);
        ProDeviceFanDetectionType ReadFanDetectionType(ProDeviceFanIndexType index);
    }
}
