namespace CyvaVan.Module.Dram
{
    /// <summary>
    /// The byte ranges group the commands: 0x10–0x2F write, 0x40–0x4F read, 0x60–0x6F firmware
    /// payload, 0x80–0xBF block writes and 0xC0–0xFF effect and light level.
    /// </summary>
    public enum DramRgbProCommand : byte
    {
        #region Write commands 0x10 to 0x2F
        Brightness = 0x10,

        /// <summary>
        /// Sets binary data buffer
        /// </summary>
        SetBinaryData = 0x20,

        /// <summary>
        /// Sets the start index of binary data buffer
        /// </summary>
        BinaryStart = 0x21,

        /// <summary>
        /// Resets the configuration to factory defaults
        /// </summary>
        ResetConfiguration = 0x22,

        /// <summary>
        /// Switches between bootloader and application modes
        /// </summary>
        SwitchMode = 0x23,

        SetSMBSpeed = 0x24,
        SetTestByte = 0x25,

        /// <summary>
        /// Calculates checksum (CRC16) of current configuration
        /// </summary>
        CalculateConfigurationBlockCrc = 0x26,

        /// <summary>
        /// Start Selected Lighting Effect
        /// </summary>
        TriggerEffect = 0x27,

        /// <summary>
        /// Full and half refer to how much direct data is applied.
        /// </summary>
        ApplyFullDirectData = 0x28,
        ApplyHalfDirectData = 0x29,

        #endregion

        #region Read commands 0x40 to 0x4F
        /// <summary>
        /// Gets currently set binary data buffer
        /// </summary>
        GetBinaryData = 0x40,

        /// <summary>
        /// Gets current controller status
        /// </summary>
        GetStatus = 0x41,

        /// <summary>
        /// Gets firmware checksum for updates
        /// </summary>
        GetChecksum = 0x42,

        /// <summary>
        /// Gets total number of storage blocks
        /// </summary>
        GetStorageBlockCount = 0x43,

        /// <summary>
        /// Gets protocol version
        /// </summary>
        GetProtocolVersion = 0x44,

        GetTestByte = 0x45,

        #endregion

        #region Firmware payload commands 0x60 to 0x6F
        /// <summary>
        /// Gets storage block size in bytes
        /// </summary>
        GetStorageBlockSize = 0x60,

        /// <summary>
        /// Reads firmware information block
        /// </summary>
        GetDeviceInfo = 0x61,

        /// <summary>
        /// Reads app storage blocks
        /// </summary>
        CalculateAppStorageCrc = 0x62,

        /// <summary>
        /// Reads configuration block
        /// </summary>
        ReadConfiguration = 0x63,
        #endregion

        #region Write commands 0x80 to 0xBF
        /// <summary>
        /// Writes application storage block
        /// </summary>
        WriteApplication = 0x81,

        /// <summary>
        /// Writes configuration block
        /// </summary>
        WriteConfiguration = 0x82,

        SetDirectData = 0xB0,
        #endregion

        #region Effect and LightLevel commands 0xC0 to 0xFF
        SetEffectCurrentTime = 0xC0,

        /// <summary>
        /// The static colour is sent in two commands; the second one also flushes it to the LEDs.
        /// </summary>
        SetStaticLedsRG = 0xD0,
        SetStaticLedsGBAndFlush = 0xE0,
        /// <summary>
        /// Sent to keep module effect timers aligned.
        /// </summary>
        TimeSync = 0xF0
        #endregion
    }
}
