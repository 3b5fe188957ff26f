namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Defines hardware LED effect cycle modes
    /// </summary>
    public enum LedCycleMode : byte
    {
        Disabled         = 0,     // Disabled
        ShiftUp          = 1,     // Color Shift Up
        ShiftDown        = 2,     // Color Shift Down
        PingPong         = 3,     // Color Shift Ping Pong
        /// <summary>
        /// Values are bit-combined, for example BlendShiftUp 9 = 8 + ShiftUp 1.
        /// </summary>
        CopyUp           = 5,     // Copy Up
        CopyDown         = 6,     // Copy Down
        BlendShiftUp     = 9,     // Blend Shift Up
        BlendShiftDown   = 10,    // Blend Shift Down
        BlendPingPong    = 11,    // Blend Ping Pong
        BlendCopyUp      = 13,    // Blend Copy Up
        BlendCopyDown    = 14,    // Blend Copy Down
        PingPongTwoColors      = 35,    // Color Shift Ping Pong two colors
        BlendPingPongTwoColors = 43,    // Blend Ping Pong two colors
        CopyAllUp            = 64,
        CopyAllDown          = 128,
        NotSet = 255
    }
}
