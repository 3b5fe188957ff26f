/*
 * Uses the Temps and Powers tables of GPU_RTX_2080_TI_Curve unchanged, because it overrides
 * nothing.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class GPU_RTX_2080_Super_Curve : GPU_RTX_2080_TI_Curve
    {
    }
}
