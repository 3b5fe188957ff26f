/*
 * Holds fixed fan curves for one cooler type, each pairing temperature points with fan
 * percentages, plus bounds for temperature, percent and chart values. The static constructor
 * builds every curve once before any field is read. Default is the same object as Quiet, not a
 * copy.
 */
namespace CyvaVan.Common.DevicesDefinitions.AsetekCooler
{
    public static class AsetekCoolerPoints
    {
        public const int MinTemperatureValue = 20;
        public const int MaxTemperatureValue = 100;
        public const int MinPercentValue = 40;
        public const int MaxPercentValue = 100;

        public const int MinChartValue = 25;
        public const int MaxChartValue = 100;


        public static readonly CoolerFanProfile.SetPoints Quiet;
        public static readonly CoolerFanProfile.SetPoints Balanced;
        public static readonly CoolerFanProfile.SetPoints Performance;
        public static readonly CoolerFanProfile.SetPoints Custom;
        public static readonly CoolerFanProfile.SetPoints Max;
        public static readonly CoolerFanProfile.SetPoints Default;



        static AsetekCoolerPoints()
        {
            // Quiet, Balanced and Performance share the temperature points 20, 25, 29, 33, 37 and
            // 40 and differ only in fan percentages, so picking a preset changes fan speed at the
            // same temperatures.
            Quiet = new CoolerFanProfile.SetPoints(
                new byte[] { MinTemperatureValue, 25, 29, 33, 37, 40 },
                new int[] { 25,25,30,40,50,60 }
                );

                Balanced = new CoolerFanProfile.SetPoints(
                new byte[] { MinTemperatureValue, 25, 29, 33, 37, 40 },
                new int[] { 30, 40, 50, 60, 70, 80 }
                );

                Performance = new CoolerFanProfile.SetPoints(
                new byte[] { MinTemperatureValue, 25, 29, 33, 37, 40 },
                new int[] { 40, 50, 60, 70, 80, 100 }
                );

                Custom = new CoolerFanProfile.SetPoints(
                new byte[] { MinTemperatureValue, 30, 40, 50, 60, 70 },
                new int[] { 40, 50, 60, 70, 80, 90  }
                );

                // Two points with fan 100 at both ends, 0 and 100, give a flat full-speed curve
                // across that whole temperature span.
                Max = new CoolerFanProfile.SetPoints(
                new byte[] { 0, MaxTemperatureValue },
                new int[] { 100, 100 }
                );

                // Sharing the instance is harmless because SetPoints copies its input and hands
                // out clones.
                Default = Quiet;
        }

    }
}
