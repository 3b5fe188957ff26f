/*
 * Maps a cooler mode to a GPU status: the three GPU failure modes map to their matching PumpFail,
 * TermistorFail or PumpAndTermistorFail status.
 */
using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.Enums
{
    public static class CujoCoolerModeExt
    {
        public static PlatinumDeviceGPUStatus ToDeviceGPUStatus(this CujoCoolerMode mode)
        {
            switch (mode)
            {
                case CujoCoolerMode.GPUPumpFail:
                    return PlatinumDeviceGPUStatus.PumpFail;

                case CujoCoolerMode.GPUTermistorFail:
                    return PlatinumDeviceGPUStatus.TermistorFail;

                case CujoCoolerMode.GPUPumpAndTermistorFail:
                    return PlatinumDeviceGPUStatus.PumpAndTermistorFail;

                // Every other mode value reports Normal, so a mode outside the three GPU failures
                // never yields a failure status here.
                default:
                    return PlatinumDeviceGPUStatus.Normal;
            }
        }
    }
}
