/*
 * Maps the shared ConfigurableFanMode to the device-specific fan and pump mode enums, and picks a
 * starting fan mode from a profile and a fan or pump type. The Native converters never throw:
 * anything other than FanModeDefault becomes Manual. The other converters accept only the modes
 * their device enum has and throw ArgumentException for the rest. GetFanMode only produces modes
 * that the converters for the matching device kind accept, so its result can be passed on to them.
 */
using System;
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using CyvaVan.Common.DevicesDefinitions.Coolit;
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Common.Shared.Settings
{
    public static class ConfigurableFanModeHelper
    {
        /// <summary>
        /// FanModeDefault becomes Normal; every other value, including ones this enum does not
        /// list, becomes Manual, so callers get a hardware mode even for unsupported choices.
        /// </summary>
        public static FlextronicsNativeFanModeType ConvertToFlextronicsNativeFanMode(this ConfigurableFanMode mode)
        {
            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                    return FlextronicsNativeFanModeType.Normal;
                default:
                    return FlextronicsNativeFanModeType.Manual;
            }
        }

        /// <summary>
        /// Only Default, Fixed, Custom and Max are accepted; for example FanModeQuiet or
        /// FanModeBalanced reaches the default branch and throws ArgumentException.
        /// </summary>
        public static FlextronicsFanModeType ConvertToFlextronicsFanMode(this ConfigurableFanMode mode)
        {
            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                    return FlextronicsFanModeType.Default;
                case ConfigurableFanMode.FanModeFixed:
                    return FlextronicsFanModeType.Fixed;
                case ConfigurableFanMode.FanModeCustom:
                    return FlextronicsFanModeType.Custom;
                case ConfigurableFanMode.FanModeMax:
                    return FlextronicsFanModeType.Max;
                default:
                    throw new ArgumentException(string.Format("Invalid fan mode {0}", mode));
            }
        }

        /// <summary>
        /// Same rule as the Flextronics native conversion: FanModeDefault gives Normal, anything
        /// else gives Manual without throwing.
        /// </summary>
        public static PowerSupplyUnitNativeFanModeType ConvertToPowerSupplyUnitNativeFanMode(this ConfigurableFanMode mode)
        {
            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                    return PowerSupplyUnitNativeFanModeType.Normal;
                default:
                    return PowerSupplyUnitNativeFanModeType.Manual;
            }
        }

        /// <summary>
        /// Accepts the same four modes as the Flextronics conversion, and throws ArgumentException
        /// for any other mode.
        /// </summary>
        public static PowerSupplyUnitFanModeType ConvertToPowerSupplyUnitFanMode(this ConfigurableFanMode mode)
        {
            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                    return PowerSupplyUnitFanModeType.Default;
                case ConfigurableFanMode.FanModeFixed:
                    return PowerSupplyUnitFanModeType.Fixed;
                case ConfigurableFanMode.FanModeCustom:
                    return PowerSupplyUnitFanModeType.Custom;
                case ConfigurableFanMode.FanModeMax:
                    return PowerSupplyUnitFanModeType.Max;
                default:
                    throw new ArgumentException(string.Format("Invalid fan mode {0}", mode));
            }
        }

        /// <summary>
        /// Covers seven modes; FanModeFixedRpm has no Asetek counterpart, so it and any unlisted
        /// value throw ArgumentException.
        /// </summary>
        public static AsetekCoolerFanMode ConvertToAsetekCoolerFanMode(this ConfigurableFanMode mode)
        {
            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                    return AsetekCoolerFanMode.Default;
                case ConfigurableFanMode.FanModeQuiet:
                    return AsetekCoolerFanMode.Quiet;
                case ConfigurableFanMode.FanModeBalanced:
                    return AsetekCoolerFanMode.Balanced;
                case ConfigurableFanMode.FanModePerformance:
                    return AsetekCoolerFanMode.Performance;
                case ConfigurableFanMode.FanModeCustom:
                    return AsetekCoolerFanMode.Custom;
                case ConfigurableFanMode.FanModeFixed:
                    return AsetekCoolerFanMode.Fixed;
                case ConfigurableFanMode.FanModeMax:
                    return AsetekCoolerFanMode.Max;
                default:
                    throw new ArgumentException(string.Format("Invalid mode {0}", mode));
            }
        }

        /// <summary>
        /// Unlike the Asetek mapping, Coolit separates fixed speed into two modes: FanModeFixedRpm
        /// becomes FixedRPM, while plain FanModeFixed becomes FixedPWM.
        /// </summary>
        public static CoolitFanMode ConvertToCoolitFanMode(this ConfigurableFanMode mode)
        {
            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                    return CoolitFanMode.Default;
                case ConfigurableFanMode.FanModeQuiet:
                    return CoolitFanMode.Quiet;
                case ConfigurableFanMode.FanModeBalanced:
                    return CoolitFanMode.Balanced;
                case ConfigurableFanMode.FanModePerformance:
                    return CoolitFanMode.Performance;
                case ConfigurableFanMode.FanModeCustom:
                    return CoolitFanMode.Custom;
                case ConfigurableFanMode.FanModeFixedRpm:
                    return CoolitFanMode.FixedRPM;
                case ConfigurableFanMode.FanModeFixed:
                    return CoolitFanMode.FixedPWM;
                case ConfigurableFanMode.FanModeMax:
                    return CoolitFanMode.FanModeMax;
                default:
                    throw new ArgumentException(string.Format("Invalid mode {0}", mode));
            }
        }

        /// <summary>
        /// Not an extension method, so it must be called as
        /// ConfigurableFanModeHelper.ConvertToAsetekCoolerPumpMode(mode). Default and Quiet both
        /// map to the pump's Quiet mode. Balanced and every other mode throw, which is why
        /// GetFanMode never returns Balanced for pump types.
        /// </summary>
        public static AsetekCoolerPumpMode ConvertToAsetekCoolerPumpMode(ConfigurableFanMode mode)
        {
            switch (mode)
            {
                case ConfigurableFanMode.FanModeDefault:
                case ConfigurableFanMode.FanModeQuiet:
                    return AsetekCoolerPumpMode.Quiet;
                case ConfigurableFanMode.FanModePerformance:
                    return AsetekCoolerPumpMode.Performance;
                default:
                    throw new ArgumentException(string.Format("Invalid mode {0}", mode));
            }
        }

        /// <summary>
        /// Resolves the profile to a concrete profile type, then chooses the fan mode that suits
        /// that type for the given fan or pump kind.
        /// </summary>
        public static ConfigurableFanMode GetFanMode(this FanPumpType fanType, ProfileSettings profile, ConfigurableFanMode baseFanMode = ConfigurableFanMode.FanModeDefault)
        {
            // A Custom profile is resolved through its BaseType. For example, Type Custom with
            // BaseType Performance is treated as Performance.
            var mode = profile.Type != ProfileType.Custom ? profile.Type : profile.BaseType;

            // In custom mode we should keep current fan mode
            if (mode == ProfileType.Custom)
            {
                // Reached only when both Type and BaseType are Custom; the caller's baseFanMode is
                // returned unchanged, and it defaults to FanModeDefault.
                return baseFanMode;
            }

            switch (fanType)
            {
                // Asetek and platinum devices have no Default mode here: any profile type other
                // than Balanced or Performance, such as Quiet, falls back to FanModeQuiet.
                case FanPumpType.AsetekFan:
                case FanPumpType.AsetekProPump:
                case FanPumpType.PlatinumDeviceFan:
                case FanPumpType.PlatinumDevicePump:
                    switch (mode)
                    {
                        case ProfileType.Balanced:
                            return ConfigurableFanMode.FanModeBalanced;
                        case ProfileType.Performance:
                            return ConfigurableFanMode.FanModePerformance;
                        default:
                            return ConfigurableFanMode.FanModeQuiet;
                    }
                // Pumps offer only Quiet or Performance, matching ConvertToAsetekCoolerPumpMode.
                // For example, a Balanced profile gives FanModeQuiet.
                case FanPumpType.AsetekPump:
                    switch (mode)
                    {
                        case ProfileType.Performance:
                            return ConfigurableFanMode.FanModePerformance;
                        default:
                            return ConfigurableFanMode.FanModeQuiet;
                    }
                // These fans follow the profile one to one for Quiet, Balanced and Performance;
                // any other profile type gives FanModeDefault.
                case FanPumpType.CoolitFan:
                case FanPumpType.WhiptailFanPump:
                case FanPumpType.BarbudaFan:
                case FanPumpType.CoolingNodeFanPump:
                    switch (mode)
                    {
                        case ProfileType.Quiet:
                            return ConfigurableFanMode.FanModeQuiet;
                        case ProfileType.Balanced:
                            return ConfigurableFanMode.FanModeBalanced;
                        case ProfileType.Performance:
                            return ConfigurableFanMode.FanModePerformance;
                        default:
                            return ConfigurableFanMode.FanModeDefault;
                    }
                case FanPumpType.CoolitPump:
                    switch (mode)
                    {
                        case ProfileType.Performance:
                            return ConfigurableFanMode.FanModePerformance;
                        default:
                            return ConfigurableFanMode.FanModeQuiet;
                    }
            }

            // Fan or pump types not listed above ignore the profile and get FanModeDefault.
            return ConfigurableFanMode.FanModeDefault;
        }
    }
}
