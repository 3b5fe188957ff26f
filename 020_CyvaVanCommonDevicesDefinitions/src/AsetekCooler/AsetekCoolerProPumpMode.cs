namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    /// <summary>
    /// Byte-backed, with Quiet = 0, Balanced = 1 and Performance = 2. This enum has three modes,
    /// while AsetekCoolerPumpMode has only two.
    /// </summary>
    public enum AsetekCoolerProPumpMode : byte
    {
        Quiet,
        Balanced,
        Performance
    }
}
