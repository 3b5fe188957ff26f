/*
 * LED hardware variants with None at zero; the implicit numbering means an insertion shifts every
 * later value.
 */
namespace CyvaVan.Common.DevicesDefinitions.Dram
{
    public enum DramLedType
    {
        None,
        SingleColor,
        Rgb,
        Falcata,
        Kopis,
        RgbPro,
        RgbProSp,
        Vengeance4RGB,
        Vengeance4LED,
        VengeanceRGBPRO,
        DominatorPlatinumRGB
    }
}
