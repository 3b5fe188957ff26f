/*
 * Byte-sized on/off state, with Off at zero and On at one.
 */
namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    public enum PlatinumDeviceFailSafeState : byte
    {
        Off,
        On
    }
}
