/*
 * Derives the cooler's mode from a status snapshot. It combines the TempFail status bit with
 * whether the second pump entry reports speed 0, which gives four possible modes.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler
{
    internal static class CujoCoolerModeDetector
    {
        internal static CujoCoolerMode GetCoolerMode(IncomingStateSettings settings)
        {
            CujoCoolerMode mode = CujoCoolerMode.Unknown;
            bool isTempFail = PacketStatusExt.CheckBit(settings.Status, PacketStatus.TempFail);
            // Reads PumpSettings[1] only when the list holds at least two
            // entries. Speed 0 counts as true.
            bool isPumpWorking = settings.PumpSettings.Count > 1 && settings.PumpSettings[1].Speed == 0;

            // Example: TempFail set and PumpSettings[1].Speed 0 gives LiquidAir. TempFail clear
            // and speed 1500 gives LiquidLiquid. A list with only one entry leaves isPumpWorking
            // false.
            if (isTempFail)
            {
                if (isPumpWorking)
                {
                    mode = CujoCoolerMode.LiquidAir;
                }
                else
                {
                    mode = CujoCoolerMode.GPUTermistorFail;
                }
            }
            else
            {
                if (isPumpWorking)
                {
                    mode = CujoCoolerMode.GPUPumpFail;
                }
                else
                {
                    mode = CujoCoolerMode.LiquidLiquid;
                }
            }
            return mode;
        }
    }
}
