/*
 * Holds over-current protection settings for one power-supply page. The parameterless constructor
 * leaves every property at its type default (null Instance, protection off, limit 0); the other
 * sets FaultLimit to 40 and picks EnableOCP from the page.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using System;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public class PSUOCPSettings
    {
        public const int DefaultOCPFaultValue = 40;

        //Value indicated that is default OCP
        public const int DefaultCommonOCPPageIndex = -1;

        public PSUOCPSettings()
        {
        }

        public PSUOCPSettings(PSUOCPPageInstance instance)
        {
            Instance = instance;
            EnableOCP = DefaultOCPEnabled(instance);
            FaultLimit = DefaultOCPFaultValue;
        }

        public PSUOCPPageInstance Instance { get; set; }

        public bool EnableOCP { get; set; }

        public int FaultLimit { get; set; }

        /// <summary>
        /// Page index -1 is always enabled; otherwise one device model string turns protection off
        /// and every other model turns it on.
        /// </summary>
        private bool DefaultOCPEnabled(PSUOCPPageInstance instance)
        {
            if (instance.PageIndex == DefaultCommonOCPPageIndex)
            {
                //Should be always enabled
                return true;
            }

            switch (instance.DeviceModel)
            {
                case "AX1200i":
                    return false;
                default:
                    return true;
            }
        }
    }
}
