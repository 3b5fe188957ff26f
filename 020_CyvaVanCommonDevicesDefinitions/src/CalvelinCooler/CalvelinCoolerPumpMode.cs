namespace CyvaVan.Common.DevicesDefinitions.CalvelinCooler
{
    /// <summary>
    /// Only two modes here, Quiet = 0 and Performance = 1, unlike the three-member
    /// CalvelinCoolerProPumpMode.
    /// </summary>
    public enum CalvelinCoolerPumpMode
    {
        Quiet,
        Performance
    }
}
