/*
 * Lists the Platinum pump modes from Quiet 0 through VariableSpeed 3, each written as its
 * EnumMember text.
 */
namespace CyvaVan.DeviceCache.Items.Settings.Pump
{
#pragma warning disable 1591

    /// <summary>
    /// Platinum device can have different pump modes
    /// </summary>
    public enum PlatinumPumpMode
    {
        [System.Runtime.Serialization.EnumMember(Value = "quiet")] Quiet,
        [System.Runtime.Serialization.EnumMember(Value = "balanced")] Balanced,
        /// <summary>
        /// The member is Performance, but its text form is "perfomance", so lookups by text must
        /// use that spelling.
        /// </summary>
        [System.Runtime.Serialization.EnumMember(Value = "perfomance")] Performance,
        [System.Runtime.Serialization.EnumMember(Value = "variablespeed")] VariableSpeed,
    }

#pragma warning restore 1591
}
