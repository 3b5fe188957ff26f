/*
 * Battery sensor states, serialized as "work-on-ac", "work-on-battery" and "charging"; WorkOnAc is
 * 0.
 */
namespace CyvaVan.DeviceCache.Items.Sensors
{
    using System.Runtime.Serialization;

    public enum BatteryStatus
    {
        [EnumMember(Value = "work-on-ac")]
        WorkOnAc,
        [EnumMember(Value = "work-on-battery")]
        WorkOnBattery,
        [EnumMember(Value = "charging")]
        Charging
    }
}
