/*
 * Names what an LED group on a Pro device is attached to, starting with None 0, LogoLed 1 and
 * IoLed 2.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum ProDeviceLedGroupType
    {
        [System.Runtime.Serialization.EnumMember(Value = "none")] None,
        [System.Runtime.Serialization.EnumMember(Value = "logo-led")] LogoLed,
        [System.Runtime.Serialization.EnumMember(Value = "io-led")] IoLed,
        /// <summary>
        /// Values jump to 5 and 6 here, so 3 and 4 have no member, and PumpReservoir follows as 7.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "cpu-cooling-block")] CpuCoolingBlock = 5,
        [System.Runtime.Serialization.EnumMember(Value = "gpu-cooling-block")] GpuCoolingBlock = 6,
        [System.Runtime.Serialization.EnumMember(Value = "pump-reservoir")] PumpReservoir,
    }

#pragma warning restore 1591
}
