/*
 * Holds the cooling mode a curve applies to, together with CPU and GPU names. All three are fixed
 * in the constructor, since their setters are private.
 */
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class CurveHeader
    {
        #region Properties

        public CujoCoolerMode CoolingMode { get; private set; }

        public string CPUName { get; private set; }

        public string GPUName { get; private set; }

        #endregion

        public CurveHeader(CujoCoolerMode coolingMode, string cpuName, string gpuName)
        {
            this.CoolingMode = coolingMode;
            this.CPUName = cpuName;
            this.GPUName = gpuName;
        }
    }
}
