/*
 * Maps a product id to the device class that handles it, building a new instance on each call with
 * the id and communication provider passed through unchanged. Many ids share one class, grouped as
 * case labels that fall through to a single return. Any id without a case ends in an
 * ArgumentOutOfRangeException, so a new Pids member stays unusable until it is added here.
 */
using System;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>
    /// Being internal and static, the factory keeps no state and can only be called from inside
    /// this assembly.
    /// </summary>
    internal static class DeviceFactory
    {
        #region Methods

        /// <summary>
        /// The result is typed as BaseDevice, so callers reach the concrete class only through its
        /// overrides.
        /// </summary>
        public static BaseDevice CreateDevice(string id, Pids pid, ICommunicationProvider communicationProvider)
        {
            switch (pid)
            {
                // Mainboard, processor, drive, display adapter and battery ids all share one
                // class, because that class picks each reading's meaning from its path token and
                // not from the product id.
                case Pids.CpuIdMainboard:
                case Pids.CpuIdProcessor:
                case Pids.CpuIdDrive:
                case Pids.CpuIdDisplayAdapter:
                case Pids.CpuIdBattery:
                    return new CpuIdDevice(id, communicationProvider);
                // DRAM timings and DRAM each get their own class, apart from the other CPU-ID ids
                // above.
                case Pids.CpuIdDramTimings:
                    return new DramTimingsDevice(id, communicationProvider);
                case Pids.CpuIdDram:
                    return new DramDevice(id, communicationProvider);
                // Both the original and v2 variants of these coolers share one class.
                case Pids.AsetekH80iGT:
                case Pids.AsetekH80iGTv2:
                case Pids.AsetekH100iGTX:
                case Pids.AsetekH100iGTv2:
                case Pids.AsetekH110iGTX:
                case Pids.AsetekH110iGTv2:
                    return new AsetekDevice(id, communicationProvider);
                // From here on, each product and its bootloader id map to two different classes,
                // so a device in bootloader mode is handled by a class of its own.
                case Pids.Antigua:
                    return new AntiguaDevice(id, communicationProvider);
                case Pids.AntiguaBootloader:
                    return new AntiguaDeviceBootloader(id, communicationProvider);
                case Pids.SpecOmega:
                    return new SpecOmegaDevice(id, communicationProvider);
                case Pids.SpecOmegaBootloader:
                    return new SpecOmegaDeviceBootloader(id, communicationProvider);
                case Pids.Barbuda:
                    return new BarbudaDevice(id, communicationProvider);
                case Pids.BarbudaBootloader:
                    return new BarbudaDeviceBootloader(id, communicationProvider);
                case Pids.Jotun:
                    return new JotunDevice(id, communicationProvider);
                case Pids.JotunBootloader:
                    return new JotunDeviceBootloader(id, communicationProvider);
                case Pids.Kauai:
                    return new KauaiDevice(id, communicationProvider);
                case Pids.KauaiBootloader:
                    return new KauaiDeviceBootloader(id, communicationProvider);
                case Pids.Borealis:
                    return new BorealisDevice(id, communicationProvider);
                case Pids.BorealisBootloader:
                    return new BorealisDeviceBootloader(id, communicationProvider);
                case Pids.Lightsabers:
                    return new LightsabersDevice(id, communicationProvider);
                case Pids.LightsabersBootloader:
                    return new LightsabersDeviceBootloader(id, communicationProvider);
                // HX and RM power supplies.
                case Pids.PsuHx550i:
                case Pids.PsuHx650i:
                case Pids.PsuHx750i:
                case Pids.PsuHx850i:
                case Pids.PsuHx1000i:
                case Pids.PsuHx1200i:
                case Pids.PsuRm550i:
                case Pids.PsuRm650i:
                case Pids.PsuRm750i:
                case Pids.PsuRm850i:
                case Pids.PsuRm1000i:
                // The 2021 models join the same class as the older HX and RM units.
                case Pids.PsuHx1000i_2021:
                case Pids.PsuHx1500i_2021:
                    return new PsuDevice(id, communicationProvider);
                // AXi power supplies map to a separate power supply class, not to the general
                // power supply device above.
                case Pids.PsuAxiAll:
                // PsuAxiAll takes the same path as the individual AX models.
                case Pids.PsuAx1500i:
                case Pids.PsuAx850i:
                case Pids.PsuAx1000i:
                case Pids.PsuAx1300i:
                case Pids.PsuAx1600i:
                    return new AxiPsuDevice(id, communicationProvider);
                // The Pro coolers use a class separate from the older Asetek GT coolers above.
                case Pids.AsetekProH150iPro:
                case Pids.AsetekProH115iPro:
                case Pids.AsetekProH100iPro:
                case Pids.AsetekProH80iPro:
                    return new AsetekProDevice(id, communicationProvider);
                case Pids.H100iPlatinum:
                case Pids.H115iPlatinum:
                    return new PlatinumDevice(id, communicationProvider);
                case Pids.Cujo:
                    return new CujoDevice(id, communicationProvider);
                // The Platinum SE id is not grouped with the other Platinum coolers and gets a
                // class of its own.
                case Pids.H100iPlatinumSE:
                    return new PlatinumSEDevice(id, communicationProvider);
                // Pro XT and Elite coolers.
                case Pids.H100iProXT:
                case Pids.H115iProXT:
                case Pids.H150iProXT:
                case Pids.H60iProXT:
                // The 5V variants and the Elite and Elite White models all share the Pro XT class,
                // with no change in how they are built.
                case Pids.H100iProXT_5V:
                case Pids.H115iProXT_5V:
                case Pids.H150iProXT_5V:
                case Pids.H60iProXT_5V:
                case Pids.H60iElite:
                case Pids.H100iElite:
                case Pids.H115iElite:
                case Pids.H150iElite:
                case Pids.H100iEliteWhite:
                case Pids.H150iEliteWhite:
                    return new PlatinumXTDevice(id, communicationProvider);
                // This notification trigger is built through the same path as the hardware devices
                // and receives the same id and provider.
                case Pids.CueNotificationTrigger:
                    return new CueNotificationTrigger(id, communicationProvider);
                // Every Coolit id, nodes and pumps included, maps to one class.
                case Pids.CoolitH80:
                case Pids.CoolitCoolingNode:
                case Pids.CoolitLightingNode:
                case Pids.CoolitH100:
                case Pids.CoolitH80i:
                case Pids.CoolitH100i:
                case Pids.CoolitWhiptail:
                case Pids.CoolitH100iGT:
                case Pids.CoolitH110iGT:
                case Pids.CoolitH110i:
                case Pids.CoolitH80i_V2:
                case Pids.CoolitH100i_V2:
                case Pids.CoolitCoolingNode16:
                case Pids.CoolitCoolingNode32:
                case Pids.CoolitEliteAcPump:
                case Pids.CoolitEliteAcPumpH80i:
                case Pids.CoolitEliteAcPumpH100:
                case Pids.CoolitEliteAcPumpH100i:
                case Pids.CoolitEliteAcPumpH115:
                case Pids.CoolitEliteAcPumpH115i:
                case Pids.CoolitEliteAcPumpH150i:
                    return new CoolitDevice(id, communicationProvider);
                case Pids.CueVirtualDevice:
                    return new CueVirtualDevice(id, communicationProvider);
                // Any id not listed above ends here, including Pids members added later without a
                // case; the exception names the parameter with the literal "pid".
                default:
                    throw new ArgumentOutOfRangeException("pid");
            }
        }

        #endregion
    }
}
