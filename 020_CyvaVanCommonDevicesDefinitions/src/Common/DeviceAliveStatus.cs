/*
 * Two-value enum where Alive is the default zero value and Dead is one.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public enum DeviceAliveStatus
    {
        Alive,
        Dead
    }
}
