namespace CyvaVan.Common.DevicesDefinitions.Ixritix
{
    /// <summary>
    /// Implicit values from 0. FanMode is 0 and LedMode is 4.
    /// </summary>
    public enum IxritixControllerType
    {
        FanMode,
        FanPWM,
        FanRPM,
        FanManualTemperature,
        LedMode
    }
}
