/*
 * Three reading kinds: FanRpm is zero, Current one and DeviceName two.
 */
namespace CyvaVan.Common.DevicesDefinitions.Ixsavo
{
    public enum IxsavoPsuSensorType
    {
        FanRpm,
        Current,
        DeviceName
    }
}
