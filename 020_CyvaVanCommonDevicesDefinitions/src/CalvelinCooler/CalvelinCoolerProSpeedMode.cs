namespace CyvaVan.Common.DevicesDefinitions.CalvelinCooler
{
    /// <summary>
    /// Byte-backed, with Slow = 0, Medium = 1 and Fast = 2. Reordering changes the byte each name
    /// maps to.
    /// </summary>
    public enum CalvelinCoolerProSpeedMode : byte
    {
        Slow,
        Medium,
        Fast
    }
}
