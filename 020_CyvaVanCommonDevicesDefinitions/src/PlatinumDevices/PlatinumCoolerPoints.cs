/*
 * Holds three fan-curve preset tables, Quiet, Balanced and Performance, each mapping the same
 * seventeen product ids to a SetPoints built from a seven-byte array and a seven-int array, along
 * with range constants for those values. Custom and Default are not separate tables but the
 * Balanced dictionary itself. In every preset both arrays rise across their seven positions, and
 * every int array ends at 100. Lookups use the dictionaries' default case-sensitive string
 * comparer, so a pid must be lower-case to be found.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using System.Collections.Generic;
using static CyvaVan.Common.DevicesDefinitions.AsetekCooler.CoolerFanProfile;

namespace CyvaVan.Common.DevicesDefinitions.PlatinumDevices
{
    /// <summary>
    /// Fan-curve presets for the Platinum, Pro XT and Elite liquid coolers, keyed by lower-case
    /// product id string as listed in DeviceIdentity.Elmetec.Pid.
    /// </summary>
    public static class PlatinumCoolerPoints
    {
        #region Quiet

        /// <summary>
        /// Every byte value in the presets lies between 22 and 44, inside this 20 to 60 range.
        /// </summary>
        public const int MinTemperatureValue = 20;

        public const int MaxTemperatureValue = 60;

        /// <summary>
        /// Every int value in the presets lies between 20 and 100, within MinPercentValue and
        /// MaxPercentValue; no preset uses ZeroRPMPercentValue.
        /// </summary>
        public const int MinPercentValue = 20;

        public const int MaxPercentValue = 100;

        public const int ZeroRPMPercentValue = 0;

        public const int MinChartValue = 25;

        public const int MaxChartValue = 100;

        public const int MaxRpmValue = 3000;

        public const int MinRpmValue = 400;

        /// <summary>
        /// Keys are literal strings that repeat DeviceIdentity.Elmetec.Pid values (for example,
        /// "0c18" is H100iPlatinum), so a pid changed there must be changed in all three tables; a
        /// missing or upper-case key makes the indexer throw KeyNotFoundException. The arrays pair
        /// by position: for "0c18" the Quiet curve maps 28 to 20, 30 to 30, 33 to 47, and so on up
        /// to 41 to 100. Several pids carry identical curves in all three tables: the 5V ids 0c2d,
        /// 0c2e, 0c2f and 0c30 repeat 0c20, 0c21, 0c22 and 0c29; the White ids 0c40 and 0c41 repeat
        /// 0c35 and 0c37; and 0c18, 0c20, 0c29 and 0c34 share one curve.
        /// </summary>
        public static readonly Dictionary<string, SetPoints> Quiet = new Dictionary<string, SetPoints>{
            {
                "0c18",
                new SetPoints(new byte[]{ 28, 30, 33, 36, 38, 40, 41 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c17",
                new SetPoints(new byte[] { 29, 31, 34, 36, 39, 42, 44 }, new int[] { 25, 30, 38, 50, 72, 85, 100 })
            },
            {
                "0c19",
                new SetPoints(new byte[]{ 30, 32, 35, 37, 39, 41, 42 }, new int[]{ 20, 25, 45, 63, 72, 81, 100 })
            },
            {
                "0c29",
                new SetPoints(new byte[]{ 28, 30, 33, 36, 38, 40, 41 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c20",
                new SetPoints(new byte[]{ 28, 30, 33, 36, 38, 40, 41 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c21",
                new SetPoints(new byte[]{ 29, 31, 34, 36, 39, 42, 44 }, new int[]{ 25, 30, 38, 50, 72, 85, 100 })
            },
            {
                "0c22",
                new SetPoints(new byte[]{ 32, 33, 34, 36, 38, 40, 42 }, new int[]{ 20, 30, 38, 50, 72, 85, 100 })
            },
            {
                "0c30",
                new SetPoints(new byte[]{ 28, 30, 33, 36, 38, 40, 41 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c2d",
                new SetPoints(new byte[]{ 28, 30, 33, 36, 38, 40, 41 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c2e",
                new SetPoints(new byte[]{ 29, 31, 34, 36, 39, 42, 44 }, new int[]{ 25, 30, 38, 50, 72, 85, 100 })
            },
            {
                "0c2f",
                new SetPoints(new byte[]{ 32, 33, 34, 36, 38, 40, 42 }, new int[]{ 20, 30, 38, 50, 72, 85, 100 })
            },
            {
                "0c34",
                new SetPoints(new byte[]{ 28, 30, 33, 36, 38, 40, 41 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c35",
                new SetPoints(new byte[]{ 30, 32, 33, 35, 37, 41, 42 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            },
            {
                "0c36",
                new SetPoints(new byte[]{ 33, 35, 37, 39, 41, 42, 43 }, new int[]{ 20, 28, 39, 52, 67, 83, 100 })
            },
            {
                "0c37",
                new SetPoints(new byte[]{ 32, 33, 34, 36, 38, 40, 42 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            },
            {
                "0c40",
                new SetPoints(new byte[]{ 30, 32, 33, 35, 37, 41, 42 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            },
            {
                "0c41",
                new SetPoints(new byte[]{ 32, 33, 34, 36, 38, 40, 42 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            }
        };
        
        #endregion
        
        #region Balanced

        /// <summary>
        /// For each pid, Balanced reaches 100 at a lower byte value than Quiet: "0c18" ends at 35
        /// here against 41 in Quiet, and "0c36" ends at 38 against 43. Custom and Default refer to
        /// this same dictionary, so any edit here, such as adding or replacing a key, shows through
        /// all three names.
        /// </summary>
        public static readonly Dictionary<string, SetPoints> Balanced = new Dictionary<string, SetPoints>{
            {
                "0c18",
                new SetPoints(new byte[]{ 25, 26, 27, 29, 31, 33, 35 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c17",
                new SetPoints(new byte[] { 28, 29, 30, 32, 34, 36, 38 }, new int[] { 25, 30, 47, 60, 70, 85, 100 })
            },
            {
                "0c19",
                new SetPoints(new byte[]{ 29, 30, 31, 32, 33, 34, 35 }, new int[]{ 20, 25, 30, 45, 68, 85, 100 })
            },
            {
                "0c29",
                new SetPoints(new byte[]{ 25, 26, 27, 29, 31, 33, 35 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c20",
                new SetPoints(new byte[]{ 25, 26, 27, 29, 31, 33, 35 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c21",
                new SetPoints(new byte[]{ 28, 29, 30, 32, 34, 36, 38 }, new int[]{ 25, 30, 47, 60, 70, 85, 100 })
            },
            {
                "0c22",
                new SetPoints(new byte[]{ 29, 30, 31, 32, 33, 34, 35 }, new int[]{ 20, 30, 47, 55, 69, 85, 100 })
            },
            {
                "0c30",
                new SetPoints(new byte[]{ 25, 26, 27, 29, 31, 33, 35 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c2d",
                new SetPoints(new byte[]{ 25, 26, 27, 29, 31, 33, 35 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c2e",
                new SetPoints(new byte[]{ 28, 29, 30, 32, 34, 36, 38 }, new int[]{ 25, 30, 47, 60, 70, 85, 100 })
            },
            {
                "0c2f",
                new SetPoints(new byte[]{ 29, 30, 31, 32, 33, 34, 35 }, new int[]{ 20, 30, 47, 55, 69, 85, 100 })
            },
            {
                "0c34",
                new SetPoints(new byte[]{ 25, 26, 27, 29, 31, 33, 35 }, new int[]{ 20, 30, 47, 63, 72, 85, 100 })
            },
            {
                "0c35",
                new SetPoints(new byte[]{ 28, 30, 31, 32, 34, 35, 36 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            },
            {
                "0c36",
                new SetPoints(new byte[]{ 29, 31, 34, 35, 36, 37, 38 }, new int[]{ 20, 28, 39, 52, 67, 83, 100 })
            },
            {
                "0c37",
                new SetPoints(new byte[]{ 30, 31, 32, 34, 36, 38, 40 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            },
            {
                "0c40",
                new SetPoints(new byte[]{ 28, 30, 31, 32, 34, 35, 36 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            },
            {
                "0c41",
                new SetPoints(new byte[]{ 30, 31, 32, 34, 36, 38, 40 }, new int[]{ 20, 31, 41, 53, 68, 83, 100 })
            }
        };
        
        #endregion
        
        #region Performance

        /// <summary>
        /// For every pid, this table's last byte value is the lowest of the three tables (28 for
        /// "0c18", against 35 in Balanced and 41 in Quiet), and its first int value is higher than
        /// in Quiet and Balanced: 40 instead of 20 for "0c18", and 43 instead of 20 for "0c36".
        /// </summary>
        public static readonly Dictionary<string, SetPoints> Performance = new Dictionary<string, SetPoints>{
            {
                "0c18",
                new SetPoints(new byte[]{ 22, 23, 24, 25, 26, 27, 28 }, new int[]{ 40, 50, 60, 70, 80, 90, 100 })
            },
            {
                "0c17",
                new SetPoints(new byte[] { 24, 25, 26, 27, 28, 29, 30 }, new int[] { 40, 50, 66, 77, 88, 95, 100 })
            },
            {
                "0c19",
                new SetPoints(new byte[]{ 28, 29, 30, 31, 32, 33, 34 }, new int[]{ 30, 35, 50, 70, 80, 90, 100 })
            },
            {
                "0c29",
                new SetPoints(new byte[]{ 22, 23, 24, 25, 26, 27, 28 }, new int[]{ 40, 50, 60, 70, 80, 90, 100 })
            },
            {
                "0c20",
                new SetPoints(new byte[]{ 22, 23, 24, 25, 26, 27, 28 }, new int[]{ 40, 50, 60, 70, 80, 90, 100 })
            },
            {
                "0c21",
                new SetPoints(new byte[]{ 24, 25, 26, 27, 28, 29, 30 }, new int[]{ 40, 50, 66, 77, 88, 95, 100 })
            },
            {
                "0c22",
                new SetPoints(new byte[]{ 26, 27, 28, 29, 30, 31, 32 }, new int[]{ 35, 40, 50, 65, 76, 90, 100 })
            },
            {
                "0c30",
                new SetPoints(new byte[]{ 22, 23, 24, 25, 26, 27, 28 }, new int[]{ 40, 50, 60, 70, 80, 90, 100 })
            },
            {
                "0c2d",
                new SetPoints(new byte[]{ 22, 23, 24, 25, 26, 27, 28 }, new int[]{ 40, 50, 60, 70, 80, 90, 100 })
            },
            {
                "0c2e",
                new SetPoints(new byte[]{ 24, 25, 26, 27, 28, 29, 30 }, new int[]{ 40, 50, 66, 77, 88, 95, 100 })
            },
            {
                "0c2f",
                new SetPoints(new byte[]{ 26, 27, 28, 29, 30, 31, 32 }, new int[]{ 35, 40, 50, 65, 76, 90, 100 })
            },
            {
                "0c34",
                new SetPoints(new byte[]{ 22, 23, 24, 25, 26, 27, 28 }, new int[]{ 40, 50, 60, 70, 80, 90, 100 })
            },
            {
                "0c35",
                new SetPoints(new byte[]{ 26, 27, 28, 29, 30, 31, 32 }, new int[]{ 35, 43, 53, 64, 74, 86, 100 })
            },
            {
                "0c36",
                new SetPoints(new byte[]{ 26, 27, 28, 29, 30, 31, 32 }, new int[]{ 43, 50, 58, 67, 77, 87, 100 })
            },
            {
                "0c37",
                new SetPoints(new byte[]{ 27, 28, 29, 30, 31, 32, 33 }, new int[]{ 35, 43, 53, 64, 74, 86, 100 })
            },
            {
                "0c40",
                new SetPoints(new byte[]{ 26, 27, 28, 29, 30, 31, 32 }, new int[]{ 35, 43, 53, 64, 74, 86, 100 })
            },
            {
                "0c41",
                new SetPoints(new byte[]{ 27, 28, 29, 30, 31, 32, 33 }, new int[]{ 35, 43, 53, 64, 74, 86, 100 })
            }
        };
        
        #endregion
        
        /// <summary>
        /// Custom is the same dictionary instance as Balanced, not a copy, so writing a curve into
        /// Custom for a pid also replaces that pid's entry in Balanced and Default.
        /// </summary>
        public static readonly Dictionary<string, SetPoints> Custom = Balanced;
        
        /// <summary>
        /// Default likewise refers to Balanced, so Default, Custom and Balanced always hold the
        /// same entries and are reference-equal.
        /// </summary>
        public static readonly Dictionary<string, SetPoints> Default = Balanced;
    }
}
