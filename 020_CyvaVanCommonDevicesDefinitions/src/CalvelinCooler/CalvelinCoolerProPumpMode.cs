namespace CyvaVan.Common.DevicesDefinitions.CalvelinCooler
{
    /// <summary>
    /// Byte-backed, with Quiet = 0, Balanced = 1 and Performance = 2. This enum has three modes,
    /// while CalvelinCoolerPumpMode has only two.
    /// </summary>
    public enum CalvelinCoolerProPumpMode : byte
    {
        Quiet,
        Balanced,
        Performance
    }
}
