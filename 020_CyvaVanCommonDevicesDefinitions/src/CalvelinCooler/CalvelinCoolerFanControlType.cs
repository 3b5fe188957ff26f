namespace CyvaVan.Common.DevicesDefinitions.CalvelinCooler
{
    /// <summary>
    /// Voltage is 0 and PWM is 1, so default(CalvelinCoolerFanControlType) is Voltage.
    /// </summary>
    public enum CalvelinCoolerFanControlType
    {
        Voltage,
        PWM
    }
}
