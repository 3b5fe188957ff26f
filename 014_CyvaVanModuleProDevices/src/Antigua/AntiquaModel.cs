/*
 * Byte-backed enum of three model codes, numbered 0x00 to 0x02.
 */
namespace CyvaVan.Module.ProDevices.Antigua
{
    public enum AntiquaModel : byte
    {
        LightingNodePro = 0x00,
        Chronos = 0x01,
        Prime = 0x02
    }
}
