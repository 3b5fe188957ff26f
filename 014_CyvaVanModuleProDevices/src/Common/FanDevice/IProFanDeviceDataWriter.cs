/*
 * Write side of a fan device, mirroring the reader: per-fan power, speed, external temperature and
 * detection type. It also has a curve call that binds one temperature index to one fan index, and
 * one device-wide 3-pin mode flag.
 */
using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using System;

namespace CyvaVan.Module.ProDevices.Common.FanDevice
{
    internal interface IProFanDeviceDataWriter : IProDeviceDataWriter
    {
        void WriteFanPower(ProDeviceFanIndexType index, byte value);
        void WriteFanSpeed(ProDeviceFanIndexType index, UInt16 value);
        void WriteFanExternalTemperature(ProDeviceFanIndexType index, double value);
        void WriteFanCurve(ProDeviceTempIndexType tempIndex, ProDeviceFanIndexType fanIndex, ProDeviceFanSpeedTempPresetData data);
        void WriteFanForce3pinMode(bool value);
        void WriteFanDetectionType(ProDeviceFanIndexType index, ProDeviceFanDetectionType value);
    }
}
