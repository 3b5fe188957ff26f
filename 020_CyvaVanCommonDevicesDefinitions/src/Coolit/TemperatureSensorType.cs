/*
 * Temperature source kinds: Temperature is 0, Current 1, Internal 2.
 */
namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    public enum TemperatureSensorType
    {
        Temperature,
        Current,
        Internal,
    }
}
