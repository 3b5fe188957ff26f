using System;
using CyvaVan.Common.DevicesDefinitions;
using CyvaVan.Common.Shared.Communication;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>
    /// Maps a product ID to the device class that handles it; this switch is the single place that
    /// decides which IDs the cache accepts.
    /// </summary>
    internal static class DeviceFactory
    {
        #region Methods

        /// <summary>
        /// Returns a new device for every call, so a caller that keeps one device per ID has to do
        /// its own caching.
        /// </summary>
        public static BaseDevice CreateDevice(string id, Pids pid, ICommunicationProvider communicationProvider)
        {
            switch (pid)
            {
                // All five processor IDs share one device class, because they differ only in ID
                // and are read the same way.
                case Pids.CpuId:
                case Pids.CpuId2:
                case Pids.CpuId3:
                case Pids.CpuId4:
                case Pids.CpuId5:
                    return new CpuIdDevice(id, communicationProvider);
                case Pids.DramTimingsPidStart:
                    return new DramTimingsDevice(id, communicationProvider);
                case Pids.DramTemperature:
                    return new DramDevice(id, communicationProvider);
                case Pids.Asetek05:
                case Pids.Asetek06:
                case Pids.Asetek07:
                case Pids.Asetek08:
                case Pids.Asetek09:
                case Pids.Asetek10:
                    return new AsetekDevice(id, communicationProvider);
                // Each controller and its bootloader have separate IDs and separate classes, so a
                // unit seen in bootloader mode comes back as a different object type than the same
                // unit running normally.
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
                // The suffixed IDs are further variants of the same models; any model whose
                // variant appears here but not in another list is handled only under the IDs
                // listed.
                case Pids.Ax760I:
                case Pids.Ax860I:
                case Pids.Ax1200I:
                case Pids.Rm550I_4_4:
                case Pids.Rm650I_4_4:
                case Pids.Rm750I_4_4:
                case Pids.Rm850I_4_4:
                case Pids.Ax760I_5_7:
                case Pids.Ax860I_5_7:
                case Pids.Ax1200I_5_7:
                case Pids.Rm650I_5_1:
                case Pids.Rm750I_5_1:
                case Pids.Rm850I_5_1:
                    return new PsuDevice(id, communicationProvider);
                // These models map to a separate power supply class, not to the general power
                // supply device above.
                case Pids.Hx520I:
                case Pids.Hx620I:
                case Pids.Hx720I:
                case Pids.Hx520I_5_7:
                case Pids.Hx620I_5_7:
                case Pids.Hx720I_5_7:
                    return new AxiPsuDevice(id, communicationProvider);
                case Pids.Pro1:
                case Pids.Pro2:
                case Pids.Pro3:
                case Pids.PhaseChange:
                    return new AsetekProDevice(id, communicationProvider);
                case Pids.Cs600Ap:
                case Pids.Cs700Ap:
                    return new PlatinumDevice(id, communicationProvider);
                case Pids.CujoBeta:
                    return new CujoDevice(id, communicationProvider);
                case Pids.Hx550I_5_2:
                    return new PlatinumSEDevice(id, communicationProvider);
                // This group includes models whose other variants appear in the first power supply
                // group, so one model can map to two classes depending on which ID it reports.
                case Pids.Ax850I_3_0:
                case Pids.Ax1000I_3_0:
                case Pids.Ax1500I_3_0:
                case Pids.Ax1600I:
                case Pids.Hx850i_5_1:
                case Pids.Hx1000i_5_1:
                case Pids.Hx1200i_5_1:
                case Pids.Ax1600i_10:
                case Pids.Hx650I_5_2:
                case Pids.Hx750I_5_2:
                case Pids.Hx850I_5_2:
                case Pids.Hx1000I_5_2:
                case Pids.Ax1600i_5_1:
                case Pids.Rm1000i_5_0:
                    return new PlatinumXTDevice(id, communicationProvider);
                case Pids.CueNotificationTrigger:
                    return new CueNotificationTrigger(id, communicationProvider);
                case Pids.CoolitH100I:
                case Pids.CoolitH115I:
                case Pids.CoolitH50I:
                case Pids.CoolitH50I_2Fan:
                case Pids.CoolitH60I:
                case Pids.CoolitH80I:
                case Pids.CoolitH80I_Lightning:
                case Pids.CoolitH80I_v2:
                case Pids.CoolitH90I:
                case Pids.CoolitH110I:
                    return new CoolitDevice(id, communicationProvider);
                case Pids.CueVirtual:
                    return new CueVirtualDevice(id, communicationProvider);
                // Any ID not listed, including a new variant of a known model, throws here, so
                // each new ID has to be added by hand to the right group.
                default:
                    throw new ArgumentOutOfRangeException("pid");
            }
        }

        #endregion
    }
}
