/*
 * Builds the hardware settings for the color warp LED effect from LED preferences. GetSettings
 * fills a fixed 36-color palette, then picks a palette index table by fan type and orders it by
 * direction. It adds one BlendShiftUp cycle spanning the whole palette, at a rate derived from
 * effect speed and fan type. Brightness and effect type are copied from the preferences. The
 * random color indexes keep the disabled defaults set by the OutgoingLedModeSettings constructor.
 */
namespace CyvaVan.Module.PlatinumDevices.Tamriel.Led.Hardware {
    using System;
    using CyvaVan.Common.DevicesDefinitions.PlatinumDevices;
    using CyvaVan.Common.Shared;
    using CyvaVan.Common.Shared.Settings;
    using CyvaVan.Module.PlatinumCooler.Led.Hardware;
    using CyvaVan.Module.PlatinumDevices.Common.Enums;
    using CyvaVan.Module.PlatinumDevices.Common.Settings;
    using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

    internal static class ColorWarpEffect {
        #region Public Methods

        public static OutgoingLedSettings GetSettings(PlatinumDeviceLedPreferences preferences) {
            var result = new OutgoingLedSettings();

            var palette = new OutgoingLedPaletteColorSettings();
            // The palette has 36 entries, so the cycle below runs from index 0 to 35; LastIndex is
            // computed from Count, so adding or removing a color moves it too.
            palette.Colors.AddRange(new RgbColor[] {
                new RgbColor(255, 0, 0),
                new RgbColor(255, 24, 0),
                new RgbColor(255, 49, 0),
                new RgbColor(255, 74, 0),
                new RgbColor(255, 98, 0),
                new RgbColor(255, 123, 0),
                new RgbColor(255, 148, 0),
                new RgbColor(255, 173, 0),
                new RgbColor(255, 198, 0),
                new RgbColor(255, 223, 0),
                new RgbColor(255, 247, 0),

                new RgbColor(219, 255, 0),
                new RgbColor(170, 255, 0),
                new RgbColor(120, 255, 0),
                new RgbColor(70, 255, 0),
                new RgbColor(21, 255, 0),

                new RgbColor(0, 226, 28),
                new RgbColor(0, 177, 77),
                new RgbColor(0, 127, 127),
                new RgbColor(0, 77, 177),
                new RgbColor(0, 28, 226),

                new RgbColor(6, 0, 250),
                new RgbColor(20, 0, 240),
                new RgbColor(35, 0, 229),
                new RgbColor(50, 0, 219),
                new RgbColor(64, 0, 209),
                new RgbColor(77, 0, 204),
                new RgbColor(88, 0, 215),

                new RgbColor(98, 0, 255),
                new RgbColor(108, 0, 235),
                new RgbColor(118, 0, 246),
                new RgbColor(130, 0, 247),

                new RgbColor(155, 0, 198),
                new RgbColor(180, 0, 148),
                new RgbColor(205, 0, 99),
                new RgbColor(230, 0, 49),
            });

            result.PaletteSettings = palette;
            result.IndexSettings = GetIndexes(preferences.FanType, preferences.Direction);

            // Brightness goes through the constructor, which also sets both random indexes to the
            // disabled value, so IsRandom is false for this effect.
            var mode = new OutgoingLedModeSettings(preferences.Brightness);
            mode.EffectType = preferences.EffectType;

            // Rate is half the LFO value. For example, Medium on an ML fan gives 3800 / 2 = 1900,
            // and Medium on any other fan type gives 3752 / 2 = 1876. An unrecognized speed gives
            // 0.
            mode.Cycles.Add(new LedCycleSettings {
                Mode = LedCycleMode.BlendShiftUp,
                Rate = (ushort)(GetLFO(preferences.Speed, preferences.FanType) / 2),
                FirstIndex = 0,
                LastIndex = (Byte)(palette.Colors.Count - 1),
            });

            result.ModeSettings = mode;

            return result;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Table length depends on fan type: 24 entries for ML, 40 for HD, 48 for LL and 16 for any
        /// other type. The largest value in any table is 17, which lies inside the 36-color
        /// palette.
        /// </summary>
        private static OutgoingLedPaletteIndexSettings GetIndexes(PlatinumCoolerFanType fanType, PlatinumDeviceLedEffectDirection direction) {
            Byte[] result;
            switch (fanType) {
                case PlatinumCoolerFanType.ML:
                    result = new Byte[] {
                        1, 0, 0, 1,
                        5, 4, 4, 4,
                        3, 3, 3, 2,
                        2, 2, 5, 5,
                        6, 7, 7, 6,
                        8, 9, 9, 8
                    };
                    break;
                case PlatinumCoolerFanType.HD:
                    result = new Byte[] {
                        1, 0, 0, 1,
                        5, 4, 4, 4,
                        3, 3, 3, 2,
                        2, 2, 5, 5,
                        9, 9, 9, 8,
                        8, 8, 7, 7,
                        7, 6, 6, 6,
                        13, 13, 13, 12,
                        12, 12, 11, 11,
                        11, 10, 10, 10
                    };
                    break;
                case PlatinumCoolerFanType.LL:
                    result = new byte[] {
                        5, 5, 4, 4,
                        2, 3, 3, 3,
                        0, 0, 0, 1,
                        1, 1, 2, 2,
                        11, 10, 10, 11,
                        9, 9, 9, 8,
                        8, 8, 7, 7,
                        7, 6, 6, 6,
                        17, 16, 16, 17,
                        15, 15, 15, 14,
                        14, 14, 13, 13,
                        13, 12, 12, 12
                    };
                    break;
                default:
                    result = new byte[] {
                        1, 0, 0, 1,
                        2, 1, 1, 1,
                        1, 1, 1, 1,
                        1, 1, 2, 2
                    };
                    break;
            }

            // Forward uses the table as written, and every other direction uses
            // HardwareLedHelper.Mirror of it.
            return new OutgoingLedPaletteIndexSettings(direction == PlatinumDeviceLedEffectDirection.Forward ? result :
                HardwareLedHelper.Mirror(result));
        }

        /// <summary>
        /// Picks the speed table for the fan type; any fan type other than ML, HD or LL uses
        /// GetLFONone.
        /// </summary>
        private static UInt16 GetLFO(PlatinumDeviceLedEffectSpeed speed, PlatinumCoolerFanType fanType) {
            switch (fanType) {
                case PlatinumCoolerFanType.ML:
                    return GetLFOML(speed);
                case PlatinumCoolerFanType.HD:
                    return GetLFOHD(speed);
                case PlatinumCoolerFanType.LL:
                    return GetLFOLL(speed);
                default:
                    return GetLFONone(speed);
            }
        }

        /// <summary>
        /// Returns 7300, 3800 or 1900 for Slow, Medium and Fast, and 0 for any other speed. Its
        /// Medium value is the only one that differs from the HD, LL and default tables, which use
        /// 3752.
        /// </summary>
        private static UInt16 GetLFOML(PlatinumDeviceLedEffectSpeed speed) {
            switch (speed) {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 7300;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3800;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1900;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns the same values as GetLFOLL and GetLFONone: 7300, 3752 and 1900, or 0 for any
        /// other speed.
        /// </summary>
        private static UInt16 GetLFOHD(PlatinumDeviceLedEffectSpeed speed) {
            switch (speed) {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 7300;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3752;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1900;
                default:
                    return 0;
            }
        }

        private static UInt16 GetLFOLL(PlatinumDeviceLedEffectSpeed speed) {
            switch (speed) {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 7300;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3752;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1900;
                default:
                    return 0;
            }
        }

        private static UInt16 GetLFONone(PlatinumDeviceLedEffectSpeed speed) {
            switch (speed) {
                case PlatinumDeviceLedEffectSpeed.Slow:
                    return 7300;
                case PlatinumDeviceLedEffectSpeed.Medium:
                    return 3752;
                case PlatinumDeviceLedEffectSpeed.Fast:
                    return 1900;
                default:
                    return 0;
            }
        }
        #endregion
    }
}
