namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum LedStripMode
    {
        Off,
        Disconnected,
        RGBLedFan,
        RGBLedStrip,
        RGBLedSpFan,
        RGBLedLlFan,
        RGBLedMlFan,
        RGBAirflow,
        RGBSpecOmegaLedStrip,
        DramRGBPro,
        PerLedGroup,
        PerLedDevice,
        RainbowWaveSequential,
        RainbowInverted,
        Fixed,
        Default,
        SmartDevice,
        NoLed,
        LedCluster,
        User,
    }
}
