namespace CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit
{
    /// <summary>
    /// Default is 0. The members mirror FlextronicsFanModeType.
    /// </summary>
    public enum PowerSupplyUnitFanModeType
    {
        Default,
        Fixed,
        Custom,
        Max
    }
}
