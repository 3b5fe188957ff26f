/*
 * Eleven LED strip group types; Channel is zero, so an unset value is Channel, not Empty.
 */
namespace CyvaVan.Common.Shared.Settings.Led
{
    public enum LedStripGroupType
    {
        Channel,
        IoLed,
        LogoLed,
        CrystalIoLed,
        CrystalLogoLed,
        DarkHubIo,
        DarkHubLogo,
        CpuCoolingBlock,
        GpuCoolingBlock,
        PumpReservoir,
        Empty,
    }
}
