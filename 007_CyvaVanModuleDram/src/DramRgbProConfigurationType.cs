/*
 * Names three configuration kinds as byte codes 0x00 through 0x02.
 */
namespace CyvaVan.Module.Dram
{
    public enum DramRgbProConfigurationType : byte
    {
        Geometry = 0x00,
        LightingSelector = 0x01,
        StaticEffectSelector = 0x02
    }
}
