/*
 * Names the fan types a Platinum LED setup can use, each with a lowercase hyphenated text form;
 * None is 0, so an unset value reads as None.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
#pragma warning disable 1591

    public enum PlatinumLedFanType
    {
        [System.Runtime.Serialization.EnumMember(Value = "none")] None,
        [System.Runtime.Serialization.EnumMember(Value = "ml-fan")] MlFan,
        [System.Runtime.Serialization.EnumMember(Value = "hd-fan")] HdFan,
        [System.Runtime.Serialization.EnumMember(Value = "ll-fan")] LlFan,
    }

#pragma warning restore 1591
}
