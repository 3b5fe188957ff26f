/*
 * View model for one DRAM timing reading, shown as a float value. Its unit key, name key, display
 * order and decimal precision all derive from the DramTimingsType passed in.
 */
namespace CyvaVan.Core.ViewModels.Sensors
{
    using System;
    using CyvaVan.Core.Services;
    using CyvaVan.Common.DevicesDefinitions.Dram;

    public class DramTimingsSensorViewModel : FloatValueSensorViewModelBase
    {
        private readonly IAppCommonServices commonServices;
        private readonly DramTimingsType timingsType;

        /// <summary>
        /// The type's integer value becomes the order number. The unit lookup runs while the base
        /// constructor arguments are built, so an unsupported type throws NotImplementedException
        /// at construction.
        /// </summary>
        public DramTimingsSensorViewModel(DeviceViewModelBase parent, IAppCommonServices appCommonServices, DramTimingsType timingsType)
            : base(parent, GetMeasurementUnit(timingsType), GetName(timingsType), appCommonServices, (int)timingsType)
        {
            this.commonServices = appCommonServices;
            this.timingsType = timingsType;
        }

        public DramTimingsType TimingsType
        {
            get
            {
                return this.timingsType;
            }
        }

        /// <summary>
        /// Uses one decimal place for frequency and CAS latency and none for every other type.
        /// </summary>
        public int GetPrecision()
        {
            switch (this.TimingsType)
            {
                case DramTimingsType.DramFrequency:
                case DramTimingsType.CasLatency:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns string keys rather than text, and all four clock-based timings share one key.
        /// </summary>
        private static string GetMeasurementUnit(DramTimingsType type)
        {
            switch (type)
            {
                case DramTimingsType.DramFrequency:
                    return "MeasurementUnit.Mhz";
                case DramTimingsType.CasLatency:
                case DramTimingsType.RasToCasDelay:
                case DramTimingsType.CycleTime:
                case DramTimingsType.RasPrecharge:
                    return "MeasurementUnit.Clocks";
                case DramTimingsType.CommandRate:
                    return "MeasurementUnit.CommandRate";
                default:
                    throw new NotImplementedException();

            }
        }

        /// <summary>
        /// Builds a key from the enum name, so CasLatency gives "Timings.CasLatency".
        /// </summary>
        private static string GetName(DramTimingsType timingsType)
        {
            return "Timings." + timingsType.ToString();
        }
    }
}
