/*
 * Names of the elements and attributes in the default-curve XML file, shared by the reader, writer
 * and helper so that both directions use the same spelling.
 */
namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class CurveFileConstants
    {
        // XML node names
        //
        public const string DefaultFileName = "DefaultCurves";
        public const string RootNodeName = "DefaultCurves";
        public const string DeviceRootNodeName = "DefaultCurve";
        public const string CPUCurveNodeName = "CPUCurve";
        public const string GPUCurveNodeName = "GPUCurve";
        public const string TempesNodeName = "Temps";
        public const string PowersNodeName = "Powers";

        // XML attributes
        //
        public const string CoolingModeAttrName = "GPUMode";
        /// <summary>
        /// The mode attribute holds Air for CujoCoolerMode.LiquidAir and Liquid for LiquidLiquid,
        /// both when nodes are written and when they are matched.
        /// </summary>
        public const string CoolingModeAttrValueAir = "Air";
        public const string CoolingModeAttrValueLiquid = "Liquid";

        public const string CPUAttrName = "CPU";
        public const string GPUAttrName = "GPU";
    }
}
