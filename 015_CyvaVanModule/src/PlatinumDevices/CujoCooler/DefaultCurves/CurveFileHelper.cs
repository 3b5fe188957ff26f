/*
 * Finds the stored curve node that matches a header. The reader uses it to load a node, and the
 * writer uses it to decide whether to replace an entry or append a new one. One file can hold
 * nodes for many CPUs and GPUs in both modes. A node is keyed by its mode attribute and CPU name,
 * and in Liquid mode also by its GPU name.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using CyvaVan.Module.PlatinumDevices.CujoCooler.Enums;

namespace CyvaVan.Module.PlatinumDevices.CujoCooler.DefaultCurves
{
    internal static class CurveFileHelper
    {
        /// <summary>
        /// Check version of the header (by default we have 
        /// CPU+GPU and CPU only configs in one file)
        /// </summary>
        public static XElement GetExistingCurveNode(XElement xmlRoot, CurveHeader header)
        {
            // Stays null for any other mode, such as Unknown, so callers treat that as no match.
            XElement xmlCurveNode = null;

            // Find node
            //
            if (header.CoolingMode == CujoCoolerMode.LiquidAir)
            {
                // Descendants searches the whole subtree, and FirstOrDefault returns the first
                // match in document order. Attribute values are compared exactly and
                // case-sensitively, so CPU="abc" does not match a header CPUName of "ABC".
                xmlCurveNode = xmlRoot.Descendants(CurveFileConstants.DeviceRootNodeName).Where(xml => xml.Attribute(CurveFileConstants.CoolingModeAttrName) != null &&
                                          xml.Attribute(CurveFileConstants.CoolingModeAttrName).Value == CurveFileConstants.CoolingModeAttrValueAir &&
                                          xml.Attribute(CurveFileConstants.CPUAttrName) != null && xml.Attribute(CurveFileConstants.CPUAttrName).Value == header.CPUName).FirstOrDefault();
            }
            else if (header.CoolingMode == CujoCoolerMode.LiquidLiquid)
            {
                // A Liquid node must carry all three attributes. If any one is missing or differs,
                // the node is passed over.
                xmlCurveNode = xmlRoot.Descendants(CurveFileConstants.DeviceRootNodeName).Where(xml => xml.Attribute(CurveFileConstants.CoolingModeAttrName) != null &&
                                              xml.Attribute(CurveFileConstants.CoolingModeAttrName).Value == CurveFileConstants.CoolingModeAttrValueLiquid &&
                                              xml.Attribute(CurveFileConstants.CPUAttrName) != null && xml.Attribute(CurveFileConstants.CPUAttrName).Value == header.CPUName &&
                                              xml.Attribute(CurveFileConstants.GPUAttrName) != null && xml.Attribute(CurveFileConstants.GPUAttrName).Value == header.GPUName).FirstOrDefault();
            }

            return xmlCurveNode;
        }

        public static string GetAttribute(XElement xmlItem, string attrName)
        {
            return xmlItem.Attributes(attrName).Select(attr => attr).FirstOrDefault().ToString();
        }
    }
}
