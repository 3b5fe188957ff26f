/*
 * Command kinds with implicit values. FanZeroRPM (6) and FanZeroRpm (20) differ only in letter
 * case, yet they are separate members with distinct values.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public enum PlatinumDeviceCommandType
    {
        PumpMode,
        FanSafetyProfile,
        FanCurveMode,
        FanCustomCurve,
        FanFixedRpm,
        FanFixedPwm,
        FanZeroRPM,
        DirectLed,
        StartFirmwareUpdate,
        StoreInEEPROM,
        HardwareLed,
        FanDefault,
        FanMax,
        FanFixed,
        CujoFanSafety,
        PlatinumFirmwaresData,
        FanSafety,
        PumpChange,
        FanSafetyTable,
        FanChange,
        FanZeroRpm,
        FanFixPWMWithFailsafe,
        LedApply,
    }
}
