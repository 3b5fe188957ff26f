namespace CyvaVan.Common.DevicesDefinitions
{
    /// <summary>
    /// None is 0 and is the result for unrecognised text. Elmetec equals the parsed hex of "1b1c".
    /// </summary>
    public enum Vids
    {
        None = 0x00000000,
        Elmetec = 0x00001b1c
    }
}
