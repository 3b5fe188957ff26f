/*
 * Reading kinds for memory devices. None is last at value 15, so a zero-initialised value means
 * DeviceName, not None.
 */
namespace CyvaVan.Common.DevicesDefinitions.Dram
{
    public enum DramSensorType
    {
        DeviceName,
        Temperature,
        Fan,
        FanPwm,
        Voltage,
        Load,
        FirmwareVersion,
        BootloaderVersion,
        UISyncStrobe,
        Led,
        SlotIndex,
        FirmwareProgress,
        FirmwareError,
        Manufacturer,
        LedDialogTimestamp,
        None,
    }
}
