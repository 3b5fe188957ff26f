namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Defines internal firmware settings types
    /// </summary>
    internal enum OutgoingSettingsType : byte
    {
        /// <summary>
        /// Single-bit values so types can be combined into a mask.
        /// </summary>
        Undefined         = 0x00,       // Undefined
        Watchdog          = 0x01,       // Communication lost safety mode
        Pump              = 0x02,       // Pump slot settings
        Fan               = 0x04,       // Fan slot settings
        FanSafetyProfile  = 0x08,       // Fan safety profile settings
        StoreInEEPROM     = 0x10,       // Store in EEPROM setting
    }
}
