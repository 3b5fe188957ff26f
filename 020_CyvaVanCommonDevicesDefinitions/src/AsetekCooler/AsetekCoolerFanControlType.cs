namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    /// <summary>
    /// Voltage is 0 and PWM is 1, so default(AsetekCoolerFanControlType) is Voltage.
    /// </summary>
    public enum AsetekCoolerFanControlType
    {
        Voltage,
        PWM
    }
}
