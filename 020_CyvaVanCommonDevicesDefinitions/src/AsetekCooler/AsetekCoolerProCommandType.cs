/*
 * Command kinds for the Pro Asetek cooler: 34 members with implicit values from 0 (PumpMode) to 33
 * (SetLUID), so inserting or reordering members shifts every number after that point.
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public enum AsetekCoolerProCommandType
    {
        PumpMode,
        FanCurveMode,
        FanSafetyProfile,
        FanCustomCurve,
        FanFixedRpm,
        FanFixedPwm,
        FanZeroRpm,
        LedColorSettings,
        LedSpeedSettings,
        LedTempModeSettings,
        LedSetColorShift,
        LedSetStrobe,
        LedSetBreathing,
        LedSetTempMode,
        EnterBootloaderMode,
        StoreInEEPROM,
        DirectLight,
        SetPwmFansMode,
        SetFixedRpmFans,
        SetFixedPercentFans,
        SetFanZeroRpmSetting,
        SetFansOff,
        PumpModeSettings,
        SetLedEffect,
        SetColorAlteringSpeed,
        ApplyColorPaletteSlots,
        ApplyPulseColors,
        ApplyVisibleColors,
        SetTemperatureColors,
        ApplyTemperatureColors,
        /// <summary>
        /// StoreSettings (30) is a separate member from StoreInEEPROM (15), with its own value.
        /// </summary>
        StoreSettings,
        UpdateFirmware,
        SetDefaultFanCurve,
        SetLUID,
    }
}
