/*
 * Entry point for saving and loading default curves in a single XML file under the machine-wide
 * common application data folder. Save takes the Index0 and Index1 entries from a settings list,
 * wraps them as CPU and GPU curves under the given header, and passes them to CurveFileWriter.
 * Read passes the same path and header to CurveFileReader and returns whatever it finds, possibly
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.Common.Settings.Entity;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal static class CurveFileController
    {

        #region Public interface
        public static void Save(CurveHeader header, List<FanCurveSettings> curves)
        {
            CurveConfiguration curveConfiguration = new CurveConfiguration(header);

            // CPU
            //
            FanCurveSettings settings = curves.Where(c => c.Index == FanIndexType.Index0).FirstOrDefault();
            // A missing Index0 entry leaves CPUCurve null. If several entries share an index, only
            // the first is used.
            if (settings != null)
            {
                curveConfiguration.CPUCurve = new CurveEntity(CurveType.CPU, settings.Temps, settings.Powers);
            }

            // GPU
            //
            settings = curves.Where(c => c.Index == FanIndexType.Index1).FirstOrDefault();
            // The GPU entry is taken in every mode, but the writer stores it only for LiquidLiquid
            // headers.
            if (settings != null)
            {
                curveConfiguration.GPUCurve = new CurveEntity(CurveType.GPU, settings.Temps, settings.Powers);
            }

            CurveFileWriter writer = new CurveFileWriter();

            writer.Save(GetFileName(), curveConfiguration);
        }

        public static CurveConfiguration Read(CurveHeader header)
        {
            CurveFileReader reader = new CurveFileReader();

            return reader.Read(GetFileName(), header);
        }

        #endregion

        #region Private implementation

        private static string GetFileName()
        {
            string commonPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The file sits in fixed subfolders and has no extension. Path.Combine joins the parts
            // in the order given.
            string fullPath = System.IO.Path.Combine(commonPath, "Elmetec", "CUE4", "Settings", CurveFileConstants.DefaultFileName);
            return fullPath;
        }
        #endregion
    }

}
