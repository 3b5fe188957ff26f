/*
 * Maps the Vid and Pid strings of a DeviceDistinguishInfo to a DeviceType. The DeviceInstance
 * overload only reads DeviceTypeInfo and passes it on. Checks run top to bottom, and the first
 * match returns. The pid "cue-device" is tested first under any vid. Next come several blocks for
 * vid "1b1c" that catch named pids and the six-character Coolit pids. Every other vid is then
 * rejected, and one last switch covers the remaining "1b1c" pids. All comparisons are exact and
 * case-sensitive, so "0C0B" does not match "0c0b", and anything unmatched yields NotSupported.
 */
namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public static class DeviceTypeDetector
    {
        public static DeviceType GetDeviceType(DeviceInstance instance)
        {
            return GetDeviceType(instance.DeviceTypeInfo);
        }

        public static DeviceType GetDeviceType(DeviceDistinguishInfo info)
        {
            var vid = info.Vid;
            var pid = info.Pid;

            // Tested before the vid, so this pid returns CueDevice whatever the vid is.
            if (pid == "cue-device")
            {
                return DeviceType.CueDevice;
            }

            // This block and the three after it all test the same vid with pids that do not
            // overlap, so their order does not change the result; a pid added here must not also
            // appear in the final switch, or that later case is never reached.
            if (vid == "1b1c")
                switch (pid)
                {
                    case "cpuid":
                        return DeviceType.CpuId;
                }

            if (vid == "1b1c")
            {
                switch (pid)
                {
                    case "dram":
                        return DeviceType.Dram;
                    case "dramled":
                        return DeviceType.DramLed;
                    case "dramtimings":
                        return DeviceType.DramTimings;
                }
            }
            if (vid == "1b1c")
            {
                switch (pid)
                {
                    case "display":
                        return DeviceType.DisplayAdapter;
                }
            }
            // Covers 0c0437 to 0c044d except 0c043e and 0c043f; those two miss here, find no case
            // in the final switch either, and come back NotSupported.
            if (vid == "1b1c")
            {
                switch (pid)
                {
                    case "0c0437":
                    case "0c0438":
                    case "0c0439":
                    case "0c043a":
                    case "0c043b":
                    case "0c043c":
                    case "0c043d":
                    case "0c0440":
                    case "0c0441":
                    case "0c0442":
                    case "0c0443":
                    case "0c0444":
                    case "0c0445":
                    case "0c0446":
                    case "0c0447":
                    case "0c0448":
                    case "0c0449":
                    case "0c044a":
                    case "0c044b":
                    case "0c044c":
                    case "0c044d":
                        return DeviceType.Coolit;
                }
            }


            // Every other vid stops here, and a null vid does too since null is not equal to
            // "1b1c"; a null pid that reaches the switch below matches no case and takes the
            // default.
            if (vid != "1b1c")
            {
                return DeviceType.NotSupported;
            }

            // In this table each bootloader pid is one above its device's pid (0c0b Antigua, 0c0c
            // AntiguaBootloader), and LED variants reuse the device pid with an "led" suffix, as
            // in 1d00led for JotunLed.
            switch (pid)
            {
                case "1c00":
                case "1c02":
                case "1c0e":
                case "1c0f":
                case "1c10":
                case "1c11":
                    // These are the same pid strings FlextronicsDeviceDefinition uses for its two
                    // dongle entries and for IsBarrettDevice.
                    return DeviceType.FlextronicsPSU;
                case "0c02":
                case "0c03":
                case "0c07":
                    return DeviceType.AsetekCooler;
                case "0c09":
                case "0c0a":
                case "0c08":
                    return DeviceType.AsetekCoolerV2;
                case "0c15":
                case "0c13":
                case "0c12":
                case "0c16":
                    return DeviceType.AsetekCoolerPro;
                case "1c06":
                case "1c05":
                case "1c04":
                case "1c03":
                case "1c07":
                case "1c08":
                case "1c09":
                case "1c0a":
                case "1c0b":
                case "1c0c":
                case "1c0d":
                case "1c1e":
                case "1c1f":
                    // Runs from 1c03 to 1c0d without gaps, plus 1c1e and 1c1f.
                    return DeviceType.PowerSupply;
                // 0c04 is the only four-character pid that gives Coolit; the others come from the
                // six-character list above.
                case "0c04":
                    return DeviceType.Coolit;
                case "0c06":
                    return DeviceType.IxsavoPSU;
                case "0c10":
                    return DeviceType.Barbuda;
                case "0c11":
                    return DeviceType.BarbudaBootloader;
                case "0c10led":
                    return DeviceType.BarbudaLed;
                case "0c0b":
                    return DeviceType.Antigua;
                case "0c0c":
                    return DeviceType.AntiguaBootloader;
                case "1d00":
                    return DeviceType.Jotun;
                case "1d01":
                    return DeviceType.JotunBootloader;
                case "1d00led":
                    return DeviceType.JotunLed;
                case "1d02":
                    return DeviceType.Revenant;
                case "1d03":
                    return DeviceType.RevenantBootloader;
                case "1d02led":
                    return DeviceType.RevenantLed;
                case "1d04":
                    return DeviceType.SpecOmega;
                case "1d05":
                    return DeviceType.SpecOmegaBootloader;
                case "0c1a":
                    return DeviceType.Kauai;
                case "0c1b":
                    return DeviceType.KauaiBootloader;
                case "1d06":
                    return DeviceType.Snark;
                case "1d07":
                    return DeviceType.SnarkBootloader;
                case "1d08":
                    return DeviceType.Surtur;
                case "1d09":
                    return DeviceType.SurturBootloader;
                case "1d08led":
                    return DeviceType.SurturLed;
                case "1d0a":
                    return DeviceType.Crystal;
                case "1d0b":
                    return DeviceType.CrystalBootloader;
                case "1d0aled":
                    return DeviceType.CrystalLed;
                case "0c1e":
                    return DeviceType.Borealis;
                case "0c1f":
                    return DeviceType.BorealisBootloader;
                case "0c18":
                case "0c17":
                case "0c19":
                case "0c29":
                case "0c20":
                case "0c21":
                case "0c22":
                case "0c30":
                case "0c2d":
                case "0c2e":
                case "0c2f":
                case "0c34":
                case "0c35":
                case "0c36":
                case "0c37":
                case "0c40":
                case "0c41":
                    return DeviceType.PlatinumCooler;
                case "0c14":
                    return DeviceType.CujoCooler;
                case "0c23":
                    return DeviceType.Lightsabers;
                case "0c24":
                    return DeviceType.LightsabersBootloader;
                default:
                    return DeviceType.NotSupported;
            }
        }
    }
}
