namespace CyvaVan.Common.DevicesDefinitions.Coolit
{
    /// <summary>
    /// Explicit values step by 2, from 0x02 to 0x0E. FanModeMax is 0x0F, which breaks that step.
    /// Zero is not a member, so default(CoolitFanMode) has no name.
    /// </summary>
    public enum CoolitFanMode
    {
        FixedPWM = 0x02,
        FixedRPM = 0x04,
        Default = 0x06,
        Quiet = 0x08,
        Balanced = 0x0A,
        Performance = 0x0C,
        Custom = 0x0E,
        FanModeMax = 0x0F
    }
}
