namespace CyvaVan.Common.DevicesDefinitions.Ixritix
{
    /// <summary>
    /// Implicit values: FanRpm is 0 and LedColor is 6.
    /// </summary>
    public enum IxritixSensorType
    {
        FanRpm,
        PumpRpm,
        Temperature,
        Led,
        DeviceName,
        FirmwareVersion,
        LedColor
    }
}
