/*
 * Holds the vendor and product id strings that identify each supported device, grouped by family,
 * plus two lookups over them: a fan count for four cooler ids and a check against a fixed list of
 * exclusive ids. All five Vid constants here are the same string "1b1c", so only the product id
 * tells the families apart. Product ids are mostly lower-case hex, some with a two-character
 * suffix or an "led" ending, and a few are plain words. Callers must pass ids in this lower-case
 * form, because the fan-count switch compares exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public static class DeviceIdentity
    {
        public static class Elmetec
        {
            public const string Vid = "1b1c";

            /// <summary>
            /// Maps an exact pid to a fan count, e.g. "0c12" gives 3 and "0c15" gives 2; any other
            /// pid, including upper-case "0C12" or null, falls through to the default.
            /// </summary>
            public static byte GetAsetekProFanCount(string pid)
            {
                switch (pid)
                {
                    case Pid.Hydro7289_H80i_Pro:
                    case Pid.Hydro7289_H100i_Pro:
                    case Pid.Hydro7289_H115i_Pro:
                        return 2;
                    case Pid.Hydro7289_H150i_Pro:
                        return 3;
                    default:
                        break;
                }

                // Zero is returned for every pid outside the four matched above, so the result
                // alone does not separate an unlisted pid from a listed one.
                return 0;
            }
            
            #region Pid
            
            public static class Pid
            {
                #region Generic

                /// <summary>
                /// The three generic ids are words rather than hex strings, so they cannot equal
                /// any hex-style pid in this class.
                /// </summary>
                public const string CueDevice = "cue-device";

                public const string CueNotificationTrigger = "cue-notification-trigger";

                public const string CueVirtualDevice = "cue-virtual-device";


                public const string Hydro7289_H80iGT = "0c02";

                public const string Hydro7289_H80iGT_v2 = "0c08";

                public const string Hydro7289_H100iGTX = "0c03";

                public const string Hydro7289_H100iGT_v2 = "0c09";

                public const string Hydro7289_H110iGTX = "0c07";

                public const string Hydro7289_H110iGT_v2 = "0c0a";

                public const string Hydro7289_H150i_Pro = "0c12";

                public const string Hydro7289_H115i_Pro = "0c13";

                public const string Hydro7289_H100i_Pro = "0c15";

                public const string Hydro7289_H80i_Pro = "0c16";

                public const string ElmetecLinkUSBDongle = "1c00";

                public const string ElmetecLinkUSBDongle_AX1500i = "1c02";

                public const string ElmetecLink = "0110";

                /// <summary>
                /// "0c04" is also the first four characters of every Coolit.Pid value below.
                /// </summary>
                public const string CoolitDevice = "0c04";

                public const string IxsavoPSU_RM = "0c06";

                public const string ElmetecPSU_HX550i = "1c03";

                public const string ElmetecPSU_HX650i = "1c04";

                public const string ElmetecPSU_HX750i = "1c05";

                public const string ElmetecPSU_HX850i = "1c06";

                public const string ElmetecPSU_HX1000i = "1c07";

                public const string ElmetecPSU_HX1200i = "1c08";
 
                /// <summary>
                /// The two 2021 ids break the "1c03" to "1c11" run; they and the six Elite ids are
                /// exactly the eight pids iCUEExclusives lists.
                /// </summary>
                public const string ElmetecPSU_HX1000i_2021 = "1c1e";
                
                public const string ElmetecPSU_HX1500i_2021 = "1c1f";

                public const string ElmetecPSU_RM550i = "1c09";

                public const string ElmetecPSU_RM650i = "1c0a";

                public const string ElmetecPSU_RM750i = "1c0b";

                public const string ElmetecPSU_RM850i = "1c0c";

                public const string ElmetecPSU_RM1000i = "1c0d";

                public const string ElmetecPSU_AX850i = "1c0e";

                public const string ElmetecPSU_AX1000i = "1c0f";

                public const string ElmetecPSU_AX1300i = "1c10";

                public const string ElmetecPSU_AX1600i = "1c11";

                public const string Barbuda = "0c10";

                public const string BarbudaBootloader = "0c11";

                /// <summary>
                /// Each LED id is a device pid with "led" appended, e.g. "0c10" becomes "0c10led",
                /// so it compares unequal to the main id and needs its own entry wherever
                /// membership is tested.
                /// </summary>
                public const string BarbudaLed = "0c10led";

                public const string Jotun = "1d00";

                public const string JotunBootloader = "1d01";

                public const string JotunLed = "1d00led";

                public const string Crystal = "1d0a";

                public const string CrystalBootloader = "1d0b";

                public const string CrystalLed = "1d0aled";

                public const string Revenant = "1d02";

                public const string RevenantBootloader = "1d03";

                public const string RevenantLed = "1d02led";

                public const string Antigua = "0c0b";

                public const string AntiguaBootloader = "0c0c";

                public const string SpecOmega = "1d04";

                public const string SpecOmegaBootloader = "1d05";

                public const string Kauai = "0c1a";

                public const string KauaiBootloader = "0c1b";

                public const string Surtur = "1d08";

                public const string SurturBootloader = "1d09";

                public const string SurturLed = "1d08led";

                public const string Snark = "1d06";

                public const string SnarkBootloader = "1d07";

                public const string Borealis = "0c1e";

                public const string BorealisBootloader = "0c1f";

                /// <summary>
                /// The ids from here to H150iEliteWhite, apart from Cujo, are the seventeen keys of
                /// the PlatinumCoolerPoints preset tables.
                /// </summary>
                public const string H100iPlatinum = "0c18";

                public const string H115iPlatinum = "0c17";
                
                public const string Cujo = "0c14";

                public const string H100iPlatinumSE = "0c19";

                public const string H100iProXT = "0c20";

                public const string H115iProXT = "0c21";

                public const string H150iProXT = "0c22";
                
                public const string H60iProXT = "0c29";
                
                public const string H100iProXT_5V = "0c2d";

                public const string H115iProXT_5V = "0c2e";

                public const string H150iProXT_5V = "0c2f";

                public const string H60iProXT_5V = "0c30";

                public const string H60iElite = "0c34";

                public const string H100iElite = "0c35";

                public const string H115iElite = "0c36";

                public const string H150iElite = "0c37";

                public const string H100iEliteWhite = "0c40";

                public const string H150iEliteWhite = "0c41";

                public const string Lightsabers = "0c23";

                public const string LightsabersBootloader = "0c24";
                #endregion
            }

            #endregion
        }

        public static class iCUEExclusives
        {
            /// <summary>
            /// Builds a new array on each call, so a caller that changes the returned array does
            /// not affect later calls; ToLower leaves these already lower-case constants unchanged.
            /// </summary>
            public static IEnumerable<string> Get()
            {
                string[] exclusives =
                {
                    Elmetec.Pid.ElmetecPSU_HX1000i_2021.ToLower(),
                    Elmetec.Pid.ElmetecPSU_HX1500i_2021.ToLower(),
                    Elmetec.Pid.H60iElite.ToLower(),
                    Elmetec.Pid.H100iElite.ToLower(),
                    Elmetec.Pid.H115iElite.ToLower(),
                    Elmetec.Pid.H150iElite.ToLower(),
                    Elmetec.Pid.H100iEliteWhite.ToLower(),
                    Elmetec.Pid.H150iEliteWhite.ToLower()
                };

                return exclusives;
            }

            public static bool Contains(string pid)
            {
                // pid must not be null, since ToLower on null throws NullReferenceException.
                string lowerPid = pid.ToLower();
                // The test is a prefix match in the direction entry.StartsWith(pid): "0C34" lowers
                // to "0c34" and matches H60iElite, "0c3" also matches, "0c34led" matches nothing,
                // and an empty pid matches every entry.
                return Get().Any(v => v.StartsWith(lowerPid));
            }
        }
        
        public static class Coolit
        {
            /// <summary>
            /// All these vendor ids equal Elmetec.Vid, so pid alone separates these groups.
            /// </summary>
            public const string Vid = "1b1c";

            private const string CoolitDevicePid = "0c04";
            
            #region Pid
            
            /// <summary>
            /// Each Coolit pid is "0c04" followed by two hex digits, so these ids are six
            /// characters long and never equal a four-character Elmetec pid.
            /// </summary>
            public static class Pid
            {
                public const string H80 = "0c0437";

                public const string CoolingNode = "0c0438";

                public const string LightingNode = "0c0439";

                public const string H100 = "0c043a";

                public const string H80i = "0c043b";

                public const string H100i = "0c043c";

                public const string Whiptail = "0c043d";

                public const string H100iGT = "0c0440";

                public const string H110iGT = "0c0441";

                public const string H110i = "0c0442";
            }

            #endregion
        }

        /// <summary>
        /// CpuId, DisplayAdapter and Dram reuse vendor id "1b1c" with word pids, so
        /// DeviceDistinguishInfo equality keeps them apart from the hardware ids by pid alone.
        /// </summary>
        public static class CpuId
        {
            public const string Vid = "1b1c";
            
            #region Pid
            
            public static class Pid
            {
                public const string CpuIdFake = "cpuid";

                public const string CpuIdProcFake = "proc";

                public const string CpuIdDriveFake = "drive";

                public const string CpuIdMainboardFake = "mainboard";

                public const string CpuIdBatteryFake = "battery";
            }

            #endregion
        }

        public static class DisplayAdapter
        {
            public const string Vid = "1b1c";

            #region Pid

            public static class Pid
            {
                public const string DisplayFake = "display";
            }

            #endregion
        }

        public static class Dram
        {
            public const string Vid = "1b1c";
            
            #region Pid
            
            public static class Pid
            {
                public const string DramFake = "dram";
                
                /// <summary>
                /// Follows the same "led" suffix pattern as the Elmetec LED ids, giving a distinct
                /// id from "dram".
                /// </summary>
                public const string DramLedFake = "dramled";

                public const string DramTimingsFake = "dramtimings";
            }

            #endregion
        }
    }
}
