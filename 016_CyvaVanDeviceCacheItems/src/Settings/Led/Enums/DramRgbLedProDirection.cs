namespace CyvaVan.DeviceCache.Items.Settings.Led.Enums
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Ten DRAM RGB pro effect directions: four straight directions, two rotations, and the
    /// vertical and horizontal inside and outside pairs, serialized in kebab case with Up = 0.
    /// </summary>
    public enum DramRgbLedProDirection
    {
        [EnumMember(Value = "up")]
        Up,
        [EnumMember(Value = "down")]
        Down,
        [EnumMember(Value = "left")]
        Left,
        [EnumMember(Value = "right")]
        Right,
        [EnumMember(Value = "clockwise")]
        Clockwise,
        [EnumMember(Value = "counter-clockwise")]
        CounterClockwise,
        [EnumMember(Value = "vertical-inside")]
        VerticalInside,
        [EnumMember(Value = "vertical-outside")]
        VerticalOutside,
        [EnumMember(Value = "horizontal-inside")]
        HorizontalInside,
        [EnumMember(Value = "horizontal-outside")]
        HorizontalOutside
    }
}
