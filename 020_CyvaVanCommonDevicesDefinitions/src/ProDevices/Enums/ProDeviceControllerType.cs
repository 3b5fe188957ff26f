/*
 * Byte-sized controller kinds, numbered implicitly from StartFirmwareUpdate at zero to
 * PresetDataControlType at 13. Byte storage caps the list at 256 members.
 */
namespace CyvaVan.Common.DevicesDefinitions.ProDevices.Enums
{
	public enum ProDeviceControllerType : byte
	{
		StartFirmwareUpdate,
		Led,
		NativeLed,
		DirectLight,
		FanPower,
		FanSpeed,
		PresetFanSpeedTemp,
		HardwareMode,
        FanDetectionType,
        Autodetect,
        Led8ControlType,
        FanFixedDutyControlType,
        FanFixedRpmControlType,
        PresetDataControlType,
    }
}
