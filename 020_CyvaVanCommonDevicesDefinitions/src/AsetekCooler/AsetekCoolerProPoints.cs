/*
 * Holds fan curves per device, keyed by short hex-style strings, with one dictionary per preset
 * and seven temperature and fan points per entry, matching SetPoints.MaxSetSize. Callers look up a
 * preset dictionary by key and get a SetPoints curve for interpolation. Static field initializers
 * run in text order, so Custom and Default must stay below the dictionaries they alias, or they
 * would be null. The fields are readonly but the dictionaries are not, so adding or removing a key
 * changes that preset for every reader.
 */
using System.Collections.Generic;

namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public static class AsetekCoolerProPoints
    {
        public const int MinTemperatureValue = 20;
        public const int MaxTemperatureValue = 60;
        public const int MinPercentValue = 20;
        public const int MaxPercentValue = 100;

        public const int MinChartValue = 25;
        public const int MaxChartValue = 100;

        /// <summary>
        /// Fan speed bounds in RPM, from 300 to 3000.
        /// </summary>
        public const int MaxRpmValue = 3000;
        public const int MinRpmValue = 300;
        
        /// <summary>
        /// Keys are matched exactly with the default string comparer, so "0C16" would not find the
        /// "0c16" entry. The "0c15" curve here is the only Quiet entry that reaches 100 percent, at
        /// 47 degrees.
        /// </summary>
        public static readonly Dictionary<string, CoolerFanProfile.SetPoints> Quiet = 
            new Dictionary<string, CoolerFanProfile.SetPoints>()
            {
                { "0c16", new CoolerFanProfile.SetPoints(new byte[] {26, 28, 29, 30, 31, 32, 34} ,
                                                         new int[] { 28, 33, 37, 41, 44, 47, 50 }) },
                { "0c15", new CoolerFanProfile.SetPoints(new byte[] {31, 33, 36, 39, 41, 44, 47} ,
                                                         new int[] { 21, 30, 37, 45, 56, 74, 100 }) },
                { "0c13", new CoolerFanProfile.SetPoints(new byte[] {25, 30, 32, 34, 36, 38, 40} ,
                                                         new int[] { 38, 41, 44, 47, 50, 53, 55 }) },
                { "0c12", new CoolerFanProfile.SetPoints(new byte[] {25, 30, 32, 34, 36, 38, 40} ,
                                                         new int[] { 28, 33, 37, 41, 44, 47, 50 }) }
            };

        /// <summary>
        /// Balanced climbs faster than Quiet over the same range. For example, "0c15" reaches 100
        /// percent at 41 degrees instead of 47.
        /// </summary>
        public static readonly Dictionary<string, CoolerFanProfile.SetPoints> Balanced =
            new Dictionary<string, CoolerFanProfile.SetPoints>()
            {
                { "0c16", new CoolerFanProfile.SetPoints(new byte[] { 26, 28, 29, 30, 31, 32, 34 }, 
                                                         new int[] { 28, 33, 37,40,47,54,68 }) },
                { "0c15", new CoolerFanProfile.SetPoints(new byte[] { 28,30,32, 34, 36, 39, 41 }, 
                                                         new int[] { 21, 27, 35, 40,50,72,100 }) },
                { "0c13", new CoolerFanProfile.SetPoints(new byte[] { 25, 27, 28, 29, 30, 31, 34 }, 
                                                         new int[] { 38,42,46,52,65,80,100 }) },
                { "0c12", new CoolerFanProfile.SetPoints(new byte[] { 25,27,28, 29, 30, 31,34 }, 
                                                         new int[] { 28, 33, 37,40,60, 80, 100 }) }
                
            };
        /// <summary>
        /// Every Performance entry ends at 100 percent, and most start at 40 or more, so fans stay
        /// fast even at the lowest listed temperature.
        /// </summary>
        public static readonly Dictionary<string, CoolerFanProfile.SetPoints> Performance =
            new Dictionary<string, CoolerFanProfile.SetPoints>()
            {
                { "0c16", new CoolerFanProfile.SetPoints(new byte[] { 26,28, 29, 30, 31, 32, 34 },
                                                         new int[] { 50, 55, 65, 70, 80, 90, 100 }) },
                { "0c15", new CoolerFanProfile.SetPoints(new byte[] { 25,27, 29, 30, 31, 32, 33 }, 
                                                         new int[] { 40, 46, 55,65, 76, 86, 100 }) },
                { "0c13", new CoolerFanProfile.SetPoints(new byte[] { 24,26, 27, 28, 29, 30, 32 }, 
                                                         new int[] { 55,63, 71, 78, 85,92, 100 }) },
                { "0c12", new CoolerFanProfile.SetPoints(new byte[] { 24,26, 27, 28, 29, 30, 32 }, 
                                                         new int[] { 50, 55, 65, 70, 80, 90, 100 }) }
                
            };
        /// <summary>
        /// Custom is the same dictionary object as Balanced, so changing one changes the other.
        /// </summary>
        public static readonly Dictionary<string, CoolerFanProfile.SetPoints> Custom = Balanced;

        /// <summary>
        /// Default refers to the same Quiet dictionary, not a copy.
        /// </summary>
        public static readonly Dictionary<string, CoolerFanProfile.SetPoints> Default = Quiet;
    }
}
