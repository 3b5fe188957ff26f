/*
 * Ports 0 to 5; CoolitDevice turns integer port numbers into these by a cast.
 */
namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    public enum CoolitSensorAddress
    {
        Port0,
        Port1,
        Port2,
        Port3,
        Port4,
        Port5
    }
}
