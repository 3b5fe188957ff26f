/*
 * Reading kinds numbered from DeviceName at zero. NotifyLongRunningTask (15) and
 * SwitchToHardwareCompleted (16) come after the data readings, which end with Model at 14.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public enum PlatinumDeviceSensorType
    {
        DeviceName,
        FirmwareVersion,
        FailSafeState,
        Temperature,
        PumpMode,
        PumpPower,
        PumpSpeed,
        FanMode,
        FanPower,
        FanSpeed,
        FirmwarePercentage,
        FirmwareError,
        Led,
        CujoGPUStatus,
        Model,

        NotifyLongRunningTask,
        SwitchToHardwareCompleted,
    }
}
