namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    /// <summary>
    /// Only two modes here, Quiet = 0 and Performance = 1, unlike the three-member
    /// AsetekCoolerProPumpMode.
    /// </summary>
    public enum AsetekCoolerPumpMode
    {
        Quiet,
        Performance
    }
}
