/*
 * Model variants, written as "normal" and "pro" when serialized through EnumMember.
 */
namespace CyvaVan.DeviceCache.Items.Devices
{
    using System.Runtime.Serialization;

    public enum CujoModel
    {
        [EnumMember(Value = "normal")]
        Normal,
        [EnumMember(Value = "pro")]
        Pro
    }
}
