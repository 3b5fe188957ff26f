/*
 * Translates, in both directions, between the text ids devices are named by and the int values of
 * the Vids and Pids enums. The two string-to-int methods match exact, case-sensitive text and fall
 * back to the None value, 0. The two int-to-string methods cast the int to the enum and fall back
 * to an empty string. Hardware ids use the lowercase hex digits of the value without a prefix,
 * while CPUID-class ids use words such as "mainboard". Several strings collapse onto one id and
 * some ids have no text, so text does not always come back unchanged.
 */
using System;

namespace CyvaVan.Common.DevicesDefinitions
{
    /// <summary>
    /// It has no fields and needs no setup; every call is an independent switch, so calls need no
    /// particular order.
    /// </summary>
    public static class VidPidConverter
    {
        #region Methods

        /// <summary>
        /// Only "1b1c" is recognised. Uppercase "1B1C", a "0x" prefix or surrounding spaces all
        /// give 0. A null argument matches no case in a C# string switch, so it also yields 0
        /// rather than throwing.
        /// </summary>
        public static Int32 ConvertVidFromStringToInt(string vid)
        {
            switch ( vid )
            {
                // The text is the lowercase hex form of the enum value: "1b1c" becomes 0x1b1c,
                // which is Elmetec.
                case "1b1c":
                    return (Int32)Vids.Elmetec;
            }

            // Vids.None is 0, so callers cannot tell unknown text from an explicit None; both come
            // back as 0.
            return (Int32)Vids.None;
        }

        /// <summary>
        /// Returns 0 (Pids.None) when nothing matches, including for null, empty or differently
        /// cased text. Hex cases must be lowercase and zero-padded: "c02" and "0C02" return 0, and
        /// only "0c02" returns 0x0c02, which is 3074.
        /// </summary>
        public static Int32 ConvertPidFromStringToInt(string pid)
        {
            switch ( pid )
            {
                // Word ids map to the small CPUID-class values 1 to 8. No word gives 5, which Pids
                // does not define.
                case "mainboard":
                    return (Int32)Pids.CpuIdMainboard;
                case "battery":
                    return (Int32)Pids.CpuIdBattery;
                case "display":
                    return (Int32)Pids.CpuIdDisplayAdapter;
                // "cpuid" is the pid 010's devices and the GPU data carry (the detector reads it as
                // CpuId); they are read as processor-class CPUID devices.
                case "cpuid":
                case "proc":
                    // Both "cpuid" and "proc" give 2. Converting 2 back yields "proc", so "cpuid"
                    // does not come back from a round trip.
                    return (Int32)Pids.CpuIdProcessor;
                case "drive":
                    return (Int32)Pids.CpuIdDrive;
                // "dram" and "dramled" both give 4, and "dramtimings" gives 6. Converting 4 back
                // returns "dram".
                case "dram":
                case "dramled":
                    return (Int32)Pids.CpuIdDram;
                case "dramtimings":
                    return (Int32)Pids.CpuIdDramTimings;

                // Each text here is the four lowercase hex digits of its value; for example,
                // "0c0a" gives 0x0c0a, which is 3082.
                case "0c02":
                    return (Int32)Pids.AsetekH80iGT;
                case "0c08":
                    return (Int32)Pids.AsetekH80iGTv2;
                case "0c03":
                    return (Int32)Pids.AsetekH100iGTX;
                case "0c09":
                    return (Int32)Pids.AsetekH100iGTv2;
                case "0c07":
                    return (Int32)Pids.AsetekH110iGTX;
                case "0c0a":
                    return (Int32)Pids.AsetekH110iGTv2;

                // Most power supply texts use the 1cXX range; "1c00" gives 0x1c00, which is 7168.
                case "1c00":
                    return (Int32)Pids.PsuAxiAll;
                case "1c02":
                    return (Int32)Pids.PsuAx1500i;
                case "1c0e":
                    return (Int32)Pids.PsuAx850i;
                case "1c0f":
                    return (Int32)Pids.PsuAx1000i;
                case "1c10":
                    return (Int32)Pids.PsuAx1300i;
                case "1c11":
                    return (Int32)Pids.PsuAx1600i;

                // "0c06" lies in the 0cXX range, while the neighbouring cases below use 1cXX.
                case "0c06":
                    return (Int32)Pids.PsuRm;
                case "1c03":
                    return (Int32)Pids.PsuHx550i;
                case "1c04":
                    return (Int32)Pids.PsuHx650i;
                case "1c05":
                    return (Int32)Pids.PsuHx750i;
                case "1c06":
                    return (Int32)Pids.PsuHx850i;
                case "1c07":
                    return (Int32)Pids.PsuHx1000i;
                case "1c08":
                    return (Int32)Pids.PsuHx1200i;
                case "1c09":
                    return (Int32)Pids.PsuRm550i;
                case "1c0a":
                    return (Int32)Pids.PsuRm650i;
                case "1c0b":
                    return (Int32)Pids.PsuRm750i;
                case "1c0c":
                    return (Int32)Pids.PsuRm850i;
                case "1c0d":
                    return (Int32)Pids.PsuRm1000i;

                // Texts from "1c12" to "1c1d" have no case here and return 0.
                case "1c1e":
                    return (Int32)Pids.PsuHx1000i_2021;
                case "1c1f":
                    return (Int32)Pids.PsuHx1500i_2021;

                // The "led" suffix resolves to the same id as the bare hex, so "0c10led" and
                // "0c10" both give Barbuda, 0x0c10. No text produces Pids.BarbudaLed.
                case "0c10":
                case "0c10led":
                    return (Int32)Pids.Barbuda;
                // Every bootloader text is its main text with the last hex digit raised by one, as
                // with "0c10" and "0c11".
                case "0c11":
                    return (Int32)Pids.BarbudaBootloader;

                // Jotun, Revenant, Surtur, Crystal and Barbuda accept the "led" suffix. The other
                // families do not, so "1d06led", for example, returns 0.
                case "1d00":
                case "1d00led":
                    return (Int32)Pids.Jotun;
                case "1d01":
                    return (Int32)Pids.JotunBootloader;

                case "0c0b":
                    return (Int32)Pids.Antigua;
                case "0c0c":
                    return (Int32)Pids.AntiguaBootloader;

                case "1d04":
                    return (Int32)Pids.SpecOmega;
                case "1d05":
                    return (Int32)Pids.SpecOmegaBootloader;

                case "0c1a":
                    return (Int32)Pids.Kauai;
                case "0c1b":
                    return (Int32)Pids.KauaiBootloader;

                case "1d02":
                case "1d02led":
                    return (Int32)Pids.Revenant;
                case "1d03":
                    return (Int32)Pids.RevenantBootloader;

                case "1d06":
                    return (Int32)Pids.Snark;
                case "1d07":
                    return (Int32)Pids.SnarkBootloader;

                case "1d08":
                case "1d08led":
                    return (Int32)Pids.Surtur;
                case "1d09":
                    return (Int32)Pids.SurturBootloader;

                case "1d0a":
                case "1d0aled":
                    return (Int32)Pids.Crystal;
                case "1d0b":
                    return (Int32)Pids.CrystalBootloader;

                // These texts keep six hex digits because the values exceed 0xFFFF: "0c0437" gives
                // 0x0c0437, which is 787511, while "0437" matches nothing.
                case "0c0437":
                    return (Int32)Pids.CoolitH80;
                case "0c0438":
                    return (Int32)Pids.CoolitCoolingNode;
                case "0c0439":
                    return (Int32)Pids.CoolitLightingNode;
                case "0c043a":
                    return (Int32)Pids.CoolitH100;
                case "0c043b":
                    return (Int32)Pids.CoolitH80i;
                case "0c043c":
                    return (Int32)Pids.CoolitH100i;
                case "0c043d":
                    return (Int32)Pids.CoolitWhiptail;
                case "0c0440":
                    return (Int32)Pids.CoolitH100iGT;
                case "0c0441":
                    return (Int32)Pids.CoolitH110iGT;
                case "0c0442":
                    return (Int32)Pids.CoolitH110i;
                case "0c0443":
                    return (Int32)Pids.CoolitH80i_V2;
                case "0c0444":
                    return (Int32)Pids.CoolitH100i_V2;
                case "0c0445":
                    return (Int32)Pids.CoolitCoolingNode16;
                case "0c0446":
                    return (Int32)Pids.CoolitCoolingNode32;
                case "0c0447":
                    return (Int32)Pids.CoolitEliteAcPump;
                case "0c0448":
                    return (Int32)Pids.CoolitEliteAcPumpH80i;
                case "0c0449":
                    return (Int32)Pids.CoolitEliteAcPumpH100;
                case "0c044a":
                    return (Int32)Pids.CoolitEliteAcPumpH100i;
                case "0c044b":
                    return (Int32)Pids.CoolitEliteAcPumpH115;
                case "0c044c":
                    return (Int32)Pids.CoolitEliteAcPumpH115i;
                case "0c044d":
                    return (Int32)Pids.CoolitEliteAcPumpH150i;

                // Case order in a switch has no effect on matching, so "0c18" and "0c17" being out
                // of numeric order still maps each to its own value.
                case "0c12":
                    return (Int32)Pids.AsetekProH150iPro;
                case "0c13":
                    return (Int32)Pids.AsetekProH115iPro;
                case "0c15":
                    return (Int32)Pids.AsetekProH100iPro;
                case "0c16":
                    return (Int32)Pids.AsetekProH80iPro;
                case "0c18":
                    return (Int32)Pids.H100iPlatinum;
                case "0c17":
                    return (Int32)Pids.H115iPlatinum;
                case "0c14":
                    return (Int32)Pids.Cujo;
                case "0c19":
                    return (Int32)Pids.H100iPlatinumSE;

                // "0c29" stands apart from the run "0c20" to "0c22". The _5V texts that follow,
                // "0c2d" to "0c30", each have their own value.
                case "0c29":
                    return (Int32)Pids.H60iProXT;
                case "0c20":
                    return (Int32)Pids.H100iProXT;
                case "0c21":
                    return (Int32)Pids.H115iProXT;
                case "0c22":
                    return (Int32)Pids.H150iProXT;

                case "0c30":
                    return (Int32)Pids.H60iProXT_5V;
                case "0c2d":
                    return (Int32)Pids.H100iProXT_5V;
                case "0c2e":
                    return (Int32)Pids.H115iProXT_5V;
                case "0c2f":
                    return (Int32)Pids.H150iProXT_5V;

                // These four are consecutive, from 0c34 to 0c37, while the two after them jump to
                // 0c40 and 0c41.
                case "0c34":
                    return (Int32)Pids.H60iElite;
                case "0c35":
                    return (Int32)Pids.H100iElite;
                case "0c36":
                    return (Int32)Pids.H115iElite;
                case "0c37":
                    return (Int32)Pids.H150iElite;

                case "0c40":
                    return (Int32)Pids.H100iEliteWhite;
                case "0c41":
                    return (Int32)Pids.H150iEliteWhite;

                // This word text yields -256 as an int, and there is no text for it on the way
                // back.
                case "cue-notification-trigger":
                    return (Int32)Pids.CueNotificationTrigger;
                case "0c1e":
                    return (Int32)Pids.Borealis;
                case "0c1f":
                    return (Int32)Pids.BorealisBootloader;
                // Yields 0x00FFFFFE, which is 16777214. The reverse method has no case for it and
                // returns an empty string.
                case "cue-virtual-device":
                    return (Int32)Pids.CueVirtualDevice;
                case "0c23":
                    return (Int32)Pids.Lightsabers;
                case "0c24":
                    return (Int32)Pids.LightsabersBootloader;
            }

            // Reached for any unmatched text. No real id is 0, so callers treat 0 as not
            // recognised.
            return (Int32)Pids.None;
        }

        /// <summary>
        /// Returns "1b1c" for 0x1b1c, which is 6940, and an empty string for any other int,
        /// including 0.
        /// </summary>
        public static String ConvertVidFromIntToString(Int32 vid)
        {
            // Casting an int to an enum never throws in C#, even for a value with no named member,
            // so unknown ints reach the switch and fall through to the empty result.
            Vids vidEnum = ( Vids )vid;

            switch ( vidEnum )
            {
                case Vids.Elmetec:
                    return "1b1c";
            }

            return String.Empty;
        }

        /// <summary>
        /// Where several strings map to one id, this returns the plain form: 2 gives "proc", 4
        /// gives "dram" and 0x0c10 gives "0c10". Any id that has text converts to that text and
        /// back to the same id, but text converted to an int and back turns the aliases into the
        /// plain form.
        /// </summary>
        public static String ConvertPidFromIntToString(Int32 pid)
        {
            // This is the same unchecked cast, so values such as 5 or 0x1c12 that name no member
            // go to the default case.
            Pids pidEnum = ( Pids )pid;

            switch ( pidEnum )
            {
                case Pids.CpuIdMainboard:
                    return "mainboard";
                case Pids.CpuIdBattery:
                    return "battery";
                case Pids.CpuIdDisplayAdapter:
                    return "display";
                // Returns "proc", not "cpuid", although both texts parse to this value.
                case Pids.CpuIdProcessor:
                    return "proc";
                case Pids.CpuIdDrive:
                    return "drive";
                // Returns "dram"; "dramled" is accepted only on the way in.
                case Pids.CpuIdDram:
                    return "dram";
                case Pids.CpuIdDramTimings:
                    return "dramtimings";

                // Hex results are lowercase and zero-padded to four digits, matching exactly the
                // text the parser accepts.
                case Pids.AsetekH80iGT:
                    return "0c02";
                case Pids.AsetekH80iGTv2:
                    return "0c08";
                case Pids.AsetekH100iGTX:
                    return "0c03";
                case Pids.AsetekH100iGTv2:
                    return "0c09";
                case Pids.AsetekH110iGTX:
                    return "0c07";
                case Pids.AsetekH110iGTv2:
                    return "0c0a";

                case Pids.PsuAxiAll:
                    return "1c00";
                case Pids.PsuAx1500i:
                    return "1c02";
                case Pids.PsuAx850i:
                    return "1c0e";
                case Pids.PsuAx1000i:
                    return "1c0f";
                case Pids.PsuAx1300i:
                    return "1c10";
                case Pids.PsuAx1600i:
                    return "1c11";

                case Pids.PsuRm:
                    return "0c06";
                case Pids.PsuHx550i:
                    return "1c03";
                case Pids.PsuHx650i:
                    return "1c04";
                case Pids.PsuHx750i:
                    return "1c05";
                case Pids.PsuHx850i:
                    return "1c06";
                case Pids.PsuHx1000i:
                    return "1c07";
                case Pids.PsuHx1200i:
                    return "1c08";
                case Pids.PsuRm550i:
                    return "1c09";
                case Pids.PsuRm650i:
                    return "1c0a";
                case Pids.PsuRm750i:
                    return "1c0b";
                case Pids.PsuRm850i:
                    return "1c0c";
                case Pids.PsuRm1000i:
                    return "1c0d";

                case Pids.PsuHx1000i_2021:
                    return "1c1e";
                case Pids.PsuHx1500i_2021:
                    return "1c1f";

                // Only the bare hex is returned; the "0c10led" form is never produced.
                case Pids.Barbuda:
                    return "0c10";
                case Pids.BarbudaBootloader:
                    return "0c11";
                // BarbudaLed has an id but no text, so to callers it looks the same as an unknown
                // value.
                case Pids.BarbudaLed:
                    return String.Empty;

                case Pids.Jotun:
                    return "1d00";
                case Pids.JotunBootloader:
                    return "1d01";

                case Pids.Antigua:
                    return "0c0b";
                case Pids.AntiguaBootloader:
                    return "0c0c";

                case Pids.SpecOmega:
                    return "1d04";
                case Pids.SpecOmegaBootloader:
                    return "1d05";

                case Pids.Kauai:
                    return "0c1a";
                case Pids.KauaiBootloader:
                    return "0c1b";

                case Pids.Revenant:
                    return "1d02";
                case Pids.RevenantBootloader:
                    return "1d03";

                case Pids.Snark:
                    return "1d06";
                case Pids.SnarkBootloader:
                    return "1d07";

                case Pids.Surtur:
                    return "1d08";
                case Pids.SurturBootloader:
                    return "1d09";

                case Pids.Crystal:
                    return "1d0a";
                case Pids.CrystalBootloader:
                    return "1d0b";

                // This group returns six-digit results, mirroring the parser's six-digit cases.
                case Pids.CoolitH80:
                    return "0c0437";
                case Pids.CoolitCoolingNode:
                    return "0c0438";
                case Pids.CoolitLightingNode:
                    return "0c0439";
                case Pids.CoolitH100:
                    return "0c043a";
                case Pids.CoolitH80i:
                    return "0c043b";
                case Pids.CoolitH100i:
                    return "0c043c";
                case Pids.CoolitWhiptail:
                    return "0c043d";
                case Pids.CoolitH100iGT:
                    return "0c0440";
                case Pids.CoolitH110iGT:
                    return "0c0441";
                case Pids.CoolitH110i:
                    return "0c0442";
                case Pids.CoolitH80i_V2:
                    return "0c0443";
                case Pids.CoolitH100i_V2:
                    return "0c0444";
                case Pids.CoolitCoolingNode16:
                    return "0c0445";
                case Pids.CoolitCoolingNode32:
                    return "0c0446";
                case Pids.CoolitEliteAcPump:
                    return "0c0447";
                case Pids.CoolitEliteAcPumpH80i:
                    return "0c0448";
                case Pids.CoolitEliteAcPumpH100:
                    return "0c0449";
                case Pids.CoolitEliteAcPumpH100i:
                    return "0c044a";
                case Pids.CoolitEliteAcPumpH115:
                    return "0c044b";
                case Pids.CoolitEliteAcPumpH115i:
                    return "0c044c";
                case Pids.CoolitEliteAcPumpH150i:
                    return "0c044d";

                case Pids.AsetekProH150iPro:
                    return "0c12";
                case Pids.AsetekProH115iPro:
                    return "0c13";
                case Pids.AsetekProH100iPro:
                    return "0c15";
                case Pids.AsetekProH80iPro:
                    return "0c16";
                case Pids.H100iPlatinum:
                    return "0c18";
                case Pids.H115iPlatinum:
                    return "0c17";
                case Pids.Cujo:
                    return "0c14";
                case Pids.H100iPlatinumSE:
                    return "0c19";

                case Pids.H60iProXT:
                    return "0c29";
                case Pids.H100iProXT:
                    return "0c20";
                case Pids.H115iProXT:
                    return "0c21";
                case Pids.H150iProXT:
                    return "0c22";

                case Pids.H60iProXT_5V:
                    return "0c30";
                case Pids.H100iProXT_5V:
                    return "0c2d";
                case Pids.H115iProXT_5V:
                    return "0c2e";
                case Pids.H150iProXT_5V:
                    return "0c2f";

                case Pids.H60iElite:
                    return "0c34";
                case Pids.H100iElite:
                    return "0c35";
                case Pids.H115iElite:
                    return "0c36";
                case Pids.H150iElite:
                    return "0c37";

                case Pids.H100iEliteWhite:
                    return "0c40";
                case Pids.H150iEliteWhite:
                    return "0c41";

                case Pids.Borealis:
                    return "0c1e";
                case Pids.BorealisBootloader:
                    return "0c1f";
                // Its text parses to this value, yet it returns an empty string here, the same
                // result callers get for an unknown id.
                case Pids.CueNotificationTrigger:
                    return String.Empty;

                case Pids.Lightsabers:
                    return "0c23";
                case Pids.LightsabersBootloader:
                    return "0c24";
                // The default case covers Pids.None, CueVirtualDevice and any int that names no
                // member, and each of them gives an empty string.
                default:
                    return String.Empty;
            }
        }

        #endregion
    }
}
