namespace CyvaVan.Common.DevicesDefinitions.CalvelinCooler
{
    /// <summary>
    /// Members are implicitly numbered 0 to 5 in declaration order.
    /// </summary>
    public enum CalvelinCoolerSensorType
    {
        DeviceName,
        Temperature,
        FanRpm,
        PumpRpm,
        FirmwareVersion,
        LedColor
    }
}
