/*
 * Kinds of reading. Unknown is last at value 10, so zero means DeviceName, not an unknown reading.
 */
namespace CyvaVan.Common.DevicesDefinitions.CpuId
{
    public enum CpuIdDeviceSensorType
    {
        DeviceName,
        Temperature,
        Fan,
        FanPwm,
        Voltage,
        Load,
        BatteryCharge,
        BatteryStatus,
        SouthBridgeModel,
        NorthBridgeModel,
        Unknown,
    }
}
