/*
 * One-byte opcodes for the Pro cooler protocol, grouped by range: 0x30s pump, 0x40s fans, 0x52 to
 * 0x6F LEDs, 0x80s watchdog and keep-alive, 0xA0s identity, EEPROM, temperatures and versions.
 * Declaration order does not follow numeric order, and the ranges have gaps such as 0x48, 0x49 and
 * 0x59, so a code cannot be found by adding an offset to a neighbour.
 */
namespace CyvaVan.Module.AsetekCooler.AsetekPro
{
    /// <summary>
    /// Backed by byte, so a value casts directly to or from the single command byte that DataOffset
    /// places at index 0.
    /// </summary>
    public enum AsetekCoolerProCommand : byte
    {
        KeepAlive = 0x80,
        SetWatchdogTimeout = 0x81,
        GetWatchdogTimeout = 0x82,
        NACK = 0x8F,
        SetPumpSpeed = 0x30,
        GetPumpSpeed = 0x31,
        SetPumpMode = 0x32,
        GetPumpMode = 0x33,
        SetFanCurve = 0x40,
        GetFanSpeed = 0x41,
        SetFanSpeedPWM = 0x42,
        SetFanSpeedRPM = 0x43,
        SetFanZeroRPMMode = 0x44,
        SetFanZeroRPMMaxTemperature = 0x45,
        GetFanZeroRPMMaxTemperature = 0x46,
        SetFanCurveMode = 0x47,
        SetFanSafetyProfile = 0x4A,
        GetFanSafetyProfile = 0x4B,
        SetLedBreathing = 0x52,
        SetLedBreathingSettings = 0x53,
        GetLedBreathingSettings = 0x54,
        SetLedColorShift = 0x55,
        SetLedColorShiftSettings = 0x56,
        GetLedColorShiftSettings = 0x57,
        SetLedStrobe = 0x58,
        GetLedStrobeSettings = 0x5A,
        SetLedTempWarning = 0x5B,
        SetLedTempWarningSettings = 0x5C,
        GetLedTempWarningSettings = 0x5D,
        SetLedTempMode = 0x5E,
        SetLedTempModeSettings = 0x5F,
        GetLedTempModeSettings = 0x60,
        SetLedCUEMode = 0x61,
        SetLedCUEModeData = 0x62,
        SetLedEnabled = 0x6E,
        GetLedEnabled = 0x6F,
        SetLuid = 0xA0,
        GetLuid = 0xA1,
        StoreInEEPROM = 0xA2,
        EraseEEPROM = 0xA3,
        UseExternalTemperature = 0xA4,
        SetExternalTemperature = 0xA5,
        UseWarningTemperature = 0xA6,
        SetWarningTemperature = 0xA7,
        GetWarningTemperature = 0xA8,
        GetLiquidTemperature = 0xA9,
        GetFirmwareVersion = 0xAA,
        GetHardwareVersion = 0xAB,
        EnterBootloaderMode = 0xAC
    }
}
