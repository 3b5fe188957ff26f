/*
 * Outcome codes of a device disable or restart; the restart handler treats every value other than
 * Success as a failure.
 */
namespace SiUSBXpWrapper
{
    public enum DisableDeviceResult
    {
        Success = 0,
        InitialSetupError = 1,
        DeviceNotFound = 2,
        EnumerationFails = 3,
        SetupDiSetClassInstallParamsError = 4,
        SetupDiChangeStateError = 5,
        UnknownError = 6,
        MaximumAtteptsExceed = 7,
        OneOfDevicesFailed = 8,
    }
}
