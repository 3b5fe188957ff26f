/*
 * Byte-backed Kauai board models, numbered 0 to 2 in declared order.
 */
namespace CyvaVan.Module.ProDevices.Kauai
{
    public enum KauaiModel : byte
    {
        LightingNodeCORE,
        VengeancePCPennywise,
        VengeancePCBradbury,
    }
}
