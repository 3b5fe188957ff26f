namespace CyvaVan.Module.PlatinumDevices.Common.Enums
{
    /// <summary>
    /// Hardware pump control modes
    /// </summary>
    public enum PumpMode : byte
    {
        Quiet       = 0,
        Balanced    = 1,
        Performance = 2,
        /// <summary>
        /// 255 marks an unset mode, as in FanMode.
        /// </summary>
        NotSet      = 255
    }
}
