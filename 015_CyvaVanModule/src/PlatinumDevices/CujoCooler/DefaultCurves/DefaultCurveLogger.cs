/*
 * Writes curve and fan settings to a CoolingLogger as framed text with one tab-separated row per
 * array, for diagnostics. The first Debug overload prints a DefaultCurve's temperature and PWM
 * rows. DebugCujoSettings and DebugPlatinumSettings print outgoing pump and fan settings. For
 * fixed PWM or RPM modes they print only the fixed value, and for any other mode they print the
 * curve rows too. The last Debug overload applies the same rule to one curve and the fan settings
 * passed with it. Each call uses its own StringBuilder and clears it before building each row.
 */
using System;
using System.Linq;
using System.Text;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Log;
using CyvaVan.Module.PlatinumDevices.Common.Settings;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal static class DefaultCurveLogger
    {
        /// <summary>
        /// Default curve
        /// </summary>
        public static void Debug(CoolingLogger logger, string tag, string deviceName, DefaultCurve curve)
        {
            StringBuilder builder = new StringBuilder();

            logger.Info("============================================================");
            logger.Info("{0} default curve for '{1}'", tag, deviceName);
            logger.Info("============================================================");
            builder.Clear();
            // Each row is a label followed by one tab-prefixed value per point, so Temps {40,42}
            // gives "Temp:\t40\t42".
            builder.Append("Temp:");
            // Prints every entry the array holds. The other methods always print exactly
            // DefaultPointsCount entries.
            foreach(byte temp in curve.Temps)
            {
                builder.Append(string.Format("\t{0}", temp));
            }
            logger.Info(builder.ToString());

            builder.Clear();
            // The label "PWM :" has the same width as "Temp:", so the two rows line up.
            builder.Append("PWM :");
            foreach (byte temp in curve.Powers)
            {
                builder.Append(string.Format("\t{0}", temp));
            }
            logger.Info(builder.ToString());
            logger.Info("============================================================");
        }

        /// <summary>
        /// Show settings send to PSU
        /// </summary>
        public static void DebugCujoSettings(CoolingLogger logger, string description, OutgoingPumpFanSettings settings)
        {
            StringBuilder builder = new StringBuilder();

            // A null or empty FanSettings list logs nothing at all, not even the header.
            if (settings.FanSettings != null)
            {
                if (settings.FanSettings.Count > 0)
                {   // Since CUJO/KARA have only one fan - we take only the first item
                    // 
                    var fanMode = settings.FanSettings[0].Mode;

                    // Power mode
                    //
                    if (fanMode == FanMode.FixedPWM || fanMode == FanMode.FixedPWMWithFallback)
                    {
                        logger.Info("============================================================");
                        // The fixed value comes from the fan settings. The curve rows are not
                        // printed in this mode.
                        logger.Info("{0} (Fan #{1}, Mode = {2}, PWM = {3}%)", description, 0, fanMode.ToString(), settings.FanSettings[0].Power);
                        logger.Info("============================================================");
                    }
                    else if (fanMode == FanMode.FixedRPM || fanMode == FanMode.FixedRPMWithFallback)
                    {
                        logger.Info("============================================================");
                        logger.Info("{0} (Fan #{1}, Mode = {2}, RPM = {3})", description, 0, fanMode.ToString(), settings.FanSettings[0].Speed);
                        logger.Info("============================================================");
                    }
                    else
                    {
                        logger.Info("============================================================");
                        // Any mode other than the four fixed ones is handled as curve mode. Here
                        // every curve in FanCurveSettings is listed, whichever fan it belongs to.
                        logger.Info("{0} (Fan #{1}, Mode = {2})", description, 0, fanMode.ToString());
                        logger.Info("============================================================");

                        // Curve mode
                        //
                        foreach (var curve in settings.FanCurveSettings)
                        {
                            // A curve whose temperatures sum to zero, such as the EmptyCurve sent
                            // for the second fan in LiquidAir mode, is skipped. The cast to int is
                            // needed because Enumerable.Sum has no byte overload.
                            if (curve.Temps.Select(x => (int)x).Sum() != 0)
                            {
                                builder.Clear();
                                builder.Append("Temp:");
                                // Temps and Powers must hold at least DefaultPointsCount entries,
                                // because indexes run from 0 to that count minus one.
                                for (int i = 0; i < FanCurveSettings.DefaultPointsCount; i++)
                                {
                                    builder.Append(string.Format("\t{0}", curve.Temps[i]));
                                }

                                logger.Info(builder.ToString());

                                builder.Clear();
                                builder.Append("PWM:");
                                for (int i = 0; i < FanCurveSettings.DefaultPointsCount; i++)
                                {
                                    builder.Append(string.Format("\t{0}", curve.Powers[i]));
                                }

                                logger.Info(builder.ToString());

                                logger.Info("============================================================");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prints one block per curve and picks each block's fan by the curve's index. FanSettings
        /// must be non-null and hold an entry at every index used by FanCurveSettings. No curve is
        /// skipped, including zero-filled ones.
        /// </summary>
        public static void DebugPlatinumSettings(CoolingLogger logger, string description, OutgoingPumpFanSettings settings)
        {
            StringBuilder builder = new StringBuilder();

            // Curve mode
            //
            foreach (var curve in settings.FanCurveSettings)
            {
                // The numeric value of the curve's Index is used directly as the position in
                // FanSettings and as the fan number shown in the log.
                byte fan = (byte)curve.Index;
                var fanMode = settings.FanSettings[fan].Mode;

                // Power mode
                //
                if (fanMode == FanMode.FixedPWM || fanMode == FanMode.FixedPWMWithFallback)
                {
                    logger.Info("============================================================");
                    // In fixed modes, Power or Speed is read from the fan settings at the curve's
                    // position, and the curve itself is not printed.
                    logger.Info("{0} (Fan #{1}, Mode = {2}, PWM = {3}%)", description, fan, fanMode.ToString(), settings.FanSettings[fan].Power);
                    logger.Info("============================================================");
                }
                else if (fanMode == FanMode.FixedRPM || fanMode == FanMode.FixedRPMWithFallback)
                {
                    logger.Info("============================================================");
                    logger.Info("{0} (Fan #{1}, Mode = {2}, RPM = {3})", description, fan, fanMode.ToString(), settings.FanSettings[fan].Speed);
                    logger.Info("============================================================");
                }
                else
                {
                    logger.Info("============================================================");
                    logger.Info("{0} (Fan #{1}, Mode = {2})", description, fan, fanMode.ToString());
                    logger.Info("============================================================");

                    builder.Clear();
                    builder.Append("Temp:");
                    for (int i = 0; i < FanCurveSettings.DefaultPointsCount; i++)
                    {
                        builder.Append(string.Format("\t{0}", curve.Temps[i]));
                    }

                    logger.Info(builder.ToString());

                    builder.Clear();
                    builder.Append("PWM:");
                    for (int i = 0; i < FanCurveSettings.DefaultPointsCount; i++)
                    {
                        builder.Append(string.Format("\t{0}", curve.Powers[i]));
                    }

                    logger.Info(builder.ToString());

                    logger.Info("============================================================");
                }
            }
        }

        /// <summary>
        /// Prints a single curve using fan settings that the caller supplies, rather than looking
        /// them up by index. The caller must therefore pass the fan settings that belong to this
        /// curve.
        /// </summary>
        public static void Debug(CoolingLogger logger, string description, FanCurveSettings settings, FanOutgoingSettings fanSettings)
        {
            StringBuilder builder = new StringBuilder();
            // The fan number in the log comes from the curve's Index, while the mode and the fixed
            // values come from fanSettings.
            byte curveIndex = (byte)settings.Index;
            var curveMode = fanSettings.Mode;

            // Power mode
            //
            if (curveMode == FanMode.FixedPWM || curveMode == FanMode.FixedPWMWithFallback)
            {
                logger.Info("============================================================");
                logger.Info("{0} (Fan #{1}, Mode = {2}, PWM = {3}%)", description, curveIndex, curveMode.ToString(), fanSettings.Power);
                logger.Info("============================================================");
            }
            else if (curveMode == FanMode.FixedRPM || curveMode == FanMode.FixedRPMWithFallback)
            {
                logger.Info("============================================================");
                logger.Info("{0} (Fan #{1}, Mode = {2}, RPM = {3})", description, curveIndex, curveMode.ToString(), fanSettings.Speed);
                logger.Info("============================================================");
            }
            else
            {
                logger.Info("============================================================");
                logger.Info("{0} (Fan #{1}, Mode = {2})", description, curveIndex, curveMode.ToString());
                logger.Info("============================================================");

                builder.Clear();
                builder.Append("Temp:");
                for (int i = 0; i < FanCurveSettings.DefaultPointsCount; i++)
                {
                    // The settings arrays need at least DefaultPointsCount entries, because only
                    // that many are printed.
                    builder.Append(string.Format("\t{0}", settings.Temps[i]));
                }

                logger.Info(builder.ToString());

                builder.Clear();
                builder.Append("PWM:");
                for (int i = 0; i < FanCurveSettings.DefaultPointsCount; i++)
                {
                    builder.Append(string.Format("\t{0}", settings.Powers[i]));
                }

                logger.Info(builder.ToString());

                logger.Info("============================================================");
            }
        }
    }
}
