/*
 * Maps a strip type and device protocol to the lighting modes offered for that strip. GetModes
 * checks the strip type in order and falls back to the HD fan list, and some lists are trimmed
 * when the protocol is older than ICUE_LINK_SP_PRO. Each call builds a new list, so callers and
 * the Spec Omega helper can remove items without affecting later calls.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.ProDevices;

namespace CyvaVan.Common.Shared.Settings.Led
{
    public static class LedStripGroupModeProvider
    {
        /// <summary>
        /// Contains all 18 modes, which covers every mode returned by the other lists here.
        /// </summary>
        public static List<LedStripGroupMode> GetAllModes()
        {
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.Off,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.Rainbow,
                LedStripGroupMode.RainbowWave,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.StaticSpectrum,
                LedStripGroupMode.Audio,
                LedStripGroupMode.Temperature,
                LedStripGroupMode.FixedColor,
                LedStripGroupMode.RearColorRotate,
                LedStripGroupMode.RearScreen,
                LedStripGroupMode.RearGPU,
                LedStripGroupMode.RearCPU,
                LedStripGroupMode.RearBrandPicture,
                LedStripGroupMode.RearHdrGamma,
                LedStripGroupMode.RearFanSpeed,
            };
        }

        /// <summary>
        /// A seven-mode subset that GetModes never returns; callers reach it only by calling it
        /// directly.
        /// </summary>
        public static List<LedStripGroupMode> GetJotunSpecialModes()
        {
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.Off,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.StaticSpectrum,
                LedStripGroupMode.FixedColor,
            };
        }

        /// <summary>
        /// Disconnected yields an empty list. Each named strip type has its own list, and any other
        /// type, such as RGBLedStrip or RGBLedFan, gets the HD fan list for the given protocol.
        /// </summary>
        public static List<LedStripGroupMode> GetModes(LedStripMode stripMode, ProDeviceProtocol protocol)
        {
            if (stripMode == LedStripMode.Disconnected)
            {
                return new List<LedStripGroupMode>();
            }
            if (stripMode == LedStripMode.RGBLedSpFan)
            {
                return GetSpFanModes(protocol);
            }
            if (stripMode == LedStripMode.RGBLedLlFan)
            {
                return GetLlFanModes();
            }
            if (stripMode == LedStripMode.RGBLedMlFan)
            {
                return GetMlFanModes();
            }
            if (stripMode == LedStripMode.RGBAirflow)
            {
                return GetAirflowModes();
            }
            if (stripMode == LedStripMode.RGBSpecOmegaLedStrip)
            {
                return GetSpecOmegaChassisModes();
            }
            if (stripMode == LedStripMode.DramRGBPro)
            {
                return GetDramRGBProModes();
            }

            // The protocol only affects the SP and HD lists; the other branches ignore it.
            return GetHdFanModes(protocol);
        }

        /// <summary>
        /// The four rear modes that count as channel modes. RearScreen, RearGPU, RearHdrGamma and
        /// RearFanSpeed are not included.
        /// </summary>
        public static List<LedStripGroupMode> GetChannelModes()
        {
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.RearColorRotate,
                LedStripGroupMode.RearCPU,
                LedStripGroupMode.RearBrandPicture,
                LedStripGroupMode.RearHdrGamma,
            };
        }

        /// <summary>
        /// Extension method that builds a new four-item list on each call and checks membership.
        /// </summary>
        public static bool IsChannelMode(this LedStripGroupMode mode)
        {
            return GetChannelModes().Contains(mode);
        }

        /// <summary>
        /// With protocol ICUE_LINK_SP_PRO or newer, the full 12 modes are returned.
        /// </summary>
        private static List<LedStripGroupMode> GetHdFanModes(ProDeviceProtocol protocol)
        {
            var hdFanModes = new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.Off,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.RainbowWave,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.StaticSpectrum,
                LedStripGroupMode.Audio,
                LedStripGroupMode.Temperature,
                LedStripGroupMode.FixedColor,
                LedStripGroupMode.RearColorRotate,
                LedStripGroupMode.RearBrandPicture,
            };

            // The comparison follows the enum's numeric order. Older protocols lose six modes and
            // keep Disconnected, ColorShift, ColorPulse, RainbowWave, ColorWave and
            // StaticSpectrum.
            if (protocol < ProDeviceProtocol.ICUE_LINK_SP_PRO)
            {
                hdFanModes.Remove(LedStripGroupMode.Off);
                hdFanModes.Remove(LedStripGroupMode.Audio);
                hdFanModes.Remove(LedStripGroupMode.Temperature);
                hdFanModes.Remove(LedStripGroupMode.FixedColor);
                hdFanModes.Remove(LedStripGroupMode.RearColorRotate);
                hdFanModes.Remove(LedStripGroupMode.RearBrandPicture);
            }

            return hdFanModes;
        }

        /// <summary>
        /// SP fans get different sets by protocol, and the newer set has no Disconnected entry.
        /// </summary>
        private static List<LedStripGroupMode> GetSpFanModes(ProDeviceProtocol protocol)
        {
            if (protocol >= ProDeviceProtocol.ICUE_LINK_SP_PRO)
            {
                return new List<LedStripGroupMode>
                {
                    LedStripGroupMode.Off,
                    LedStripGroupMode.ColorShift,
                    LedStripGroupMode.ColorPulse,
                    LedStripGroupMode.ColorWave,
                    LedStripGroupMode.StaticSpectrum,
                    LedStripGroupMode.FixedColor,
                    LedStripGroupMode.RearColorRotate,
                };
            }

            // The older set has five modes, including Disconnected but not Off or FixedColor.
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.StaticSpectrum,
            };
        }

        /// <summary>
        /// Same as GetAllModes except that RearHdrGamma and RearFanSpeed are missing, leaving 16
        /// modes.
        /// </summary>
        private static List<LedStripGroupMode> GetLlFanModes()
        {
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.Off,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.Rainbow,
                LedStripGroupMode.RainbowWave,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.StaticSpectrum,
                LedStripGroupMode.Audio,
                LedStripGroupMode.Temperature,
                LedStripGroupMode.FixedColor,
                LedStripGroupMode.RearColorRotate,
                LedStripGroupMode.RearScreen,
                LedStripGroupMode.RearGPU,
                LedStripGroupMode.RearCPU,
                LedStripGroupMode.RearBrandPicture,
            };
        }

        /// <summary>
        /// Nine modes, with no Rainbow, RainbowWave, Audio or Temperature.
        /// </summary>
        private static List<LedStripGroupMode> GetMlFanModes()
        {
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.Off,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.StaticSpectrum,
                LedStripGroupMode.FixedColor,
                LedStripGroupMode.RearColorRotate,
                LedStripGroupMode.RearBrandPicture,
            };
        }

        /// <summary>
        /// Thirteen modes, including RearHdrGamma but none of RearColorRotate, RearScreen, RearGPU
        /// or RearCPU.
        /// </summary>
        private static List<LedStripGroupMode> GetAirflowModes()
        {
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.Off,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.Rainbow,
                LedStripGroupMode.RainbowWave,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.StaticSpectrum,
                LedStripGroupMode.Audio,
                LedStripGroupMode.Temperature,
                LedStripGroupMode.FixedColor,
                LedStripGroupMode.RearBrandPicture,
                LedStripGroupMode.RearHdrGamma,
            };
        }

        /// <summary>
        /// Derives its list from the HD fan list instead of writing one out.
        /// </summary>
        private static List<LedStripGroupMode> GetSpecOmegaChassisModes()
        {
            // Passing ICUE_LINK_SP_PRO selects the full 12-mode HD list, so removing two rear
            // modes leaves 10.
            var specOmegaChassisModes = GetHdFanModes(ProDeviceProtocol.ICUE_LINK_SP_PRO);
            specOmegaChassisModes.Remove(LedStripGroupMode.RearColorRotate);
            specOmegaChassisModes.Remove(LedStripGroupMode.RearBrandPicture);

            return specOmegaChassisModes;
        }

        /// <summary>
        /// Eight modes, the only list here with RearFanSpeed and without Off or StaticSpectrum.
        /// </summary>
        private static List<LedStripGroupMode> GetDramRGBProModes()
        {
            return new List<LedStripGroupMode>
            {
                LedStripGroupMode.Disconnected,
                LedStripGroupMode.ColorShift,
                LedStripGroupMode.ColorPulse,
                LedStripGroupMode.RainbowWave,
                LedStripGroupMode.ColorWave,
                LedStripGroupMode.Audio,
                LedStripGroupMode.Temperature,
                LedStripGroupMode.RearFanSpeed
            };
        }
    }
}
