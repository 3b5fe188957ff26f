/*
 * Uses the Temps and Powers tables of CPU_I9_9920X_Curve unchanged, because it overrides nothing.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class CPU_I9_109xxx_Curve : CPU_I9_9920X_Curve
    {
    }
}
