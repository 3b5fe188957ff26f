/*
 * Value type that identifies one sensor on a pro device by its sensor type plus its fan,
 * temperature, voltage and LED strip indexes.
 */
namespace CyvaVan.Core.ViewModels.Sensors.Factories
{
    using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;

    public struct ProDeviceSensorID
    {
        /// <summary>
        /// Chaining to this() zero-initializes every field before the auto-properties are assigned.
        /// LedIndex is never set here and keeps its default value.
        /// </summary>
        public ProDeviceSensorID(ProDeviceSensorType sensorType, ProDeviceFanIndexType fanIndex = ProDeviceFanIndexType.Index0, ProDeviceTempIndexType tempIndex = ProDeviceTempIndexType.Index0, ProDeviceVoltageIndexType voltageIndex = ProDeviceVoltageIndexType.Voltage3V)
            : this()
        {
            this.FanIndex = fanIndex;
            this.TempIndex = tempIndex;
            this.SensorType = sensorType;
            this.VoltageIndex = voltageIndex;
        }

        public ProDeviceFanIndexType FanIndex { get; set; }

        public ProDeviceTempIndexType TempIndex { get; set; }

        public ProDeviceVoltageIndexType VoltageIndex { get; set; }

        public ProDeviceLedStripIndexType LedIndex { get; set; }

        public ProDeviceSensorType SensorType { get; set; }
    }
}
