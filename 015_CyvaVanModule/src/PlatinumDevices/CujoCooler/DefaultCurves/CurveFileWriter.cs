/*
 * Writes one configuration into the default-curve XML file while keeping the entries for other
 * headers. Save first creates the file with an empty root if it does not exist. AppendCurve then
 * reloads the file and builds a new device node for the header. It replaces the node with the same
 * mode, CPU and GPU names, or appends the new node if none matches. The whole file is read and
 * rewritten on each save.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using CyvaVan.Module.PlatinumDevices.Common.Enums;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    /// <summary>
    /// Save CurveConfiguration to the XML file 
    /// </summary>
    internal class CurveFileWriter
    {
        #region Public interface
        public void Save(string fileName, CurveConfiguration configuration)
        {
            // The order is required: AppendCurve writes nothing unless the file already exists, so
            // CreateFile must run first.
            CreateFile(fileName);
            AppendCurve(fileName, configuration);
        }
        #endregion

        #region Private implementation

        private void CreateFile(string fileName)
        {
            // An existing file is left as it is here, whatever its content. AppendCurve deals with
            // a wrong root.
            if (!string.IsNullOrEmpty(fileName) && !System.IO.File.Exists(fileName))
            {
                XDocument xmlDoc = new XDocument(new XDeclaration("1.0", "utf-8", String.Empty));

                // Create root
                //
                XElement xmlRoot = new XElement(CurveFileConstants.RootNodeName);
                xmlDoc.Add(xmlRoot);

                xmlDoc.Save(fileName);
            }
        }

        private void AppendCurve(string fileName, CurveConfiguration configuration)
        {
            // An empty file name or a null configuration ends the save without writing anything.
            if (!string.IsNullOrEmpty(fileName) && configuration != null && System.IO.File.Exists(fileName))
            {
                XDocument xmlDoc;
                using (XmlReader reader = XmlReader.Create(fileName, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null, IgnoreWhitespace = true }))
                {
                    xmlDoc = XDocument.Load(reader);
                }

                XElement xmlRoot = xmlDoc.Element(CurveFileConstants.RootNodeName);
                // A file whose root element has another name loses that content. Because a
                // document allows only one root element, the old one is removed before the new
                // one is added.
                if (xmlRoot == null)
                {
                    // rebuild file 
                    //
                    xmlRoot = new XElement(CurveFileConstants.RootNodeName);
                    if (xmlDoc.Root != null)
                    {
                        xmlDoc.Root.Remove();
                    }
                    xmlDoc.Add(xmlRoot);
                }

                // Create new curve node
                //
                XElement xmlNewCurveNode = CreateNewCurveNode(configuration);

                // Check version of the header (by default we have 
                // CPU+GPU and CPU only configs in one file)
                //
                XElement existingNode = CurveFileHelper.GetExistingCurveNode(xmlRoot, configuration.Header);
                // Only the first matching node is replaced. When none matches, the new node goes
                // at the end of the root, so new entries appear in the order they were saved.
                if (existingNode != null)
                {
                    existingNode.ReplaceWith(xmlNewCurveNode);
                }
                else
                {
                    xmlRoot.Add(xmlNewCurveNode);
                }

                // Rewrites the whole file, with the nodes for other headers unchanged.
                xmlDoc.Save(fileName);
            }
        }

        /// <summary>
        /// A header in any other mode, such as Unknown, produces a bare DefaultCurve element with
        /// no attributes or curves. GetExistingCurveNode can never match such an element later.
        /// </summary>
        private XElement CreateNewCurveNode(CurveConfiguration configuration)
        {
            var deviceRoot = new XElement(CurveFileConstants.DeviceRootNodeName);

            if (configuration.Header.CoolingMode == CujoCoolerMode.LiquidAir)
            {
                // Attributes
                //
                deviceRoot.Add(new XAttribute(CurveFileConstants.CPUAttrName, configuration.Header.CPUName));
                deviceRoot.Add(new XAttribute(CurveFileConstants.CoolingModeAttrName, CurveFileConstants.CoolingModeAttrValueAir));

                // Curves
                //
                deviceRoot.Add(CreateSingleCurve(configuration.CPUCurve, CurveFileConstants.CPUCurveNodeName));
            }
            else if (configuration.Header.CoolingMode == CujoCoolerMode.LiquidLiquid)
            {
                // Attributes
                //
                deviceRoot.Add(new XAttribute(CurveFileConstants.CPUAttrName, configuration.Header.CPUName));
                deviceRoot.Add(new XAttribute(CurveFileConstants.GPUAttrName, configuration.Header.GPUName));
                deviceRoot.Add(new XAttribute(CurveFileConstants.CoolingModeAttrName, CurveFileConstants.CoolingModeAttrValueLiquid));

                // Curves
                //
                deviceRoot.Add(CreateSingleCurve(configuration.CPUCurve, CurveFileConstants.CPUCurveNodeName));
                // GPUCurve must be set in this mode, since CreateSingleCurve reads its arrays.
                deviceRoot.Add(CreateSingleCurve(configuration.GPUCurve, CurveFileConstants.GPUCurveNodeName));
            }

            return deviceRoot;
        }

        private XElement CreateSingleCurve(CurveEntity curve, string nodeName)
        {
            XElement xmlCurveRoot = new XElement(nodeName);

            // The values are joined with commas, the form ParseCurve splits, so {0,20,40} becomes
            // "0,20,40".
            xmlCurveRoot.Add(new XElement(CurveFileConstants.TempesNodeName, String.Join(",", curve.Temps)));
            xmlCurveRoot.Add(new XElement(CurveFileConstants.PowersNodeName, String.Join(",", curve.Powers)));

            return xmlCurveRoot;
        }
        #endregion
    }

}
