/*
 * Loads the curves for one header from the default-curve XML file. Read delegates to Parse, which
 * loads the file, checks the root, and finds the node matching the header through CurveFileHelper.
 * It then fills the CPU curve, and in LiquidLiquid mode also the GPU curve, via ParseSingleCurve.
 * ParseCurve turns each comma-separated Temps or Powers text into exactly seven bytes. A missing
 * file, root or matching node yields null, while malformed values throw.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal class CurveFileReader
    {
        #region Public interface
        public CurveConfiguration Read(string fileName, CurveHeader header)
        {
            CurveConfiguration curveConfiguration = Parse(fileName, header);
            return curveConfiguration;
        }
        #endregion

        #region Private implementation
        private CurveConfiguration Parse(string fileName, CurveHeader header)
        {
            // Remains null unless the file, the root and a matching node are all found.
            CurveConfiguration curveConfiguration = null;

            if (!string.IsNullOrEmpty(fileName) && System.IO.File.Exists(fileName))
            {
                XDocument xmlDoc;
                // DTD content is ignored and no resolver is set, so external references are not
                // fetched. Whitespace-only text nodes are dropped while loading.
                using (XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true }))
                {
                    xmlDoc = XDocument.Load(reader);
                }

                // Element checks only the top-level element, so a root with any other name yields
                // null.
                XElement xmlRoot = xmlDoc.Element(CurveFileConstants.RootNodeName);
                if (xmlRoot != null)
                {
                    XElement xmlCurveNode = CurveFileHelper.GetExistingCurveNode(xmlRoot, header);

                    if (xmlCurveNode != null)
                    {
                        // From here on a configuration is returned even if a curve is incomplete.
                        // For example, a node without a CPUCurve child gives a CurveEntity whose
                        // Temps and Powers are null.
                        curveConfiguration = new CurveConfiguration(header);

                        // Parse only existing curves
                        //
                        if (curveConfiguration.Header.CoolingMode == CujoCoolerMode.LiquidAir)
                        {
                            // Parse CPU curve
                            //
                            curveConfiguration.CPUCurve = ParseSingleCurve(xmlCurveNode, CurveType.CPU);
                        }
                        else if (curveConfiguration.Header.CoolingMode == CujoCoolerMode.LiquidLiquid)
                        {
                            // Parse CPU curve
                            //
                            curveConfiguration.CPUCurve = ParseSingleCurve(xmlCurveNode, CurveType.CPU);

                            // Parse GPU curve
                            //
                            curveConfiguration.GPUCurve = ParseSingleCurve(xmlCurveNode, CurveType.GPU);
                        }
                    }
                }
            }

            return curveConfiguration;
        }

        private CurveEntity ParseSingleCurve(XElement xmlRoot, CurveType type)
        {
            CurveEntity curveEntity = new CurveEntity(type);

            // Curve config
            //
            XElement xmlCurveNode = xmlRoot.Descendants(GetNodeNameByDeviceType(type)).Select(xml => (XElement)xml).FirstOrDefault();
            if (xmlCurveNode != null)
            {
                // Temps:Powers
                //
                XElement xmlNode = xmlCurveNode.Elements().Where(e => e.Name.ToString().ToLowerInvariant().Equals(CurveFileConstants.TempesNodeName.ToLowerInvariant())).FirstOrDefault();
                if (xmlNode != null)
                {
                    // A present but empty element makes ParseCurve return null, and the Temps
                    // setter then throws ArgumentException. A missing element leaves Temps null
                    // without an error.
                    curveEntity.Temps = ParseCurve(xmlNode.Value);
                }

                xmlNode = xmlCurveNode.Elements().Where(e => e.Name.ToString().ToLowerInvariant().Equals(CurveFileConstants.PowersNodeName.ToLowerInvariant())).FirstOrDefault();
                if (xmlNode != null)
                {
                    curveEntity.Powers = ParseCurve(xmlNode.Value);
                }
            }

            return curveEntity;
        }

        /// <summary>
        /// Splits on commas and converts each part with byte.Parse, so "0,20,40,55,70,85,100" gives
        /// seven bytes. Any other part count throws ArgumentOutOfRangeException. A part that is not
        /// a number, or that lies outside 0–255, makes byte.Parse throw, for example "1,,2". Null
        /// or empty input returns null.
        /// </summary>
        private byte[] ParseCurve(string value)
        {
            byte[] temps = null;
            if (!string.IsNullOrEmpty(value))
            {
                string[] rawParts = value.Split(new char[] { ',' });
                if (rawParts.Length != CurveEntity.DefaultPointsCount)
                {
                    throw new ArgumentOutOfRangeException();
                }

                temps = Array.ConvertAll(rawParts, byte.Parse);
            }

            return temps;
        }

        /// <summary>
        /// Any type other than CPU maps to the GPU node name.
        /// </summary>
        private string GetNodeNameByDeviceType(CurveType type)
        {
            if (type == CurveType.CPU)
            {
                return CurveFileConstants.CPUCurveNodeName;
            }

            return CurveFileConstants.GPUCurveNodeName;
        }

        /// <summary>
        /// Maps mode attribute text back to a cooler mode. Matching is exact, and any other text
        /// gives Unknown.
        /// </summary>
        private CujoCoolerMode ParseCoolingMode(string value)
        {
            switch(value)
            {
                case CurveFileConstants.CoolingModeAttrValueAir:
                    return CujoCoolerMode.LiquidAir;

                case CurveFileConstants.CoolingModeAttrValueLiquid:
                    return CujoCoolerMode.LiquidLiquid;
            }

            return CujoCoolerMode.Unknown;
        }

        #endregion

    }
}
