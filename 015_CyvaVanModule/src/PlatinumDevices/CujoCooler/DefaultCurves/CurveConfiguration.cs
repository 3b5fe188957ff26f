/*
 * Holds the CPU and GPU curves loaded or saved for one header, and turns them into the per-fan
 * settings list sent onward. The CPU curve always goes to Index0. Index1 gets the GPU curve only
 * in LiquidLiquid mode; in any other mode it gets a zero-filled EmptyCurve. The resulting list
 * therefore always has two entries.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class CurveConfiguration
    {
        #region Public interface

        /// <summary>
        /// Auxiliary curve properties
        /// </summary>
        public CurveHeader Header { get; private set; }

        /// <summary>
        /// CPU curve
        /// </summary>
        public CurveEntity CPUCurve { get; set; }

        /// <summary>
        /// GPU curve
        /// </summary>
        public CurveEntity GPUCurve { get; set; }

        #endregion

        #region Constructors

        public CurveConfiguration(CurveHeader header)
        {
            Header = header;
        }

        #endregion

        /// <summary>
        /// Convert curves to settings 
        /// </summary>
        public List<FanCurveSettings> ToFanCurveSettings()
        {
            // CPUCurve must already be set, and in LiquidLiquid mode GPUCurve too, because their
            // arrays are read directly. In LiquidAir mode the reader leaves GPUCurve null, so the
            // else branch never reads it.
            var settings = new List<FanCurveSettings>();

            // CPU curve
            //
            settings.Add(new FanCurveSettings(FanIndexType.Index0, CPUCurve.Temps, CPUCurve.Powers));

            // GPU curve
            //
            if (Header.CoolingMode == CujoCoolerMode.LiquidLiquid)
            {
                settings.Add(new FanCurveSettings(FanIndexType.Index1, GPUCurve.Temps, GPUCurve.Powers));
            }
            else
            {
                settings.Add(new FanCurveSettings(FanIndexType.Index1, new EmptyCurve()));
            }

            return settings;
        }
    }
}
