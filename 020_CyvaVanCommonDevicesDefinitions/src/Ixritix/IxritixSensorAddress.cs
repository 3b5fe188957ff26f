namespace CyvaVan.Common.DevicesDefinitions.Ixritix
{
    /// <summary>
    /// Port0 to Port5 map to the integers 0 to 5.
    /// </summary>
    public enum IxritixSensorAddress
    {
        Port0,
        Port1,
        Port2,
        Port3,
        Port4,
        Port5
    }
}
