/*
 * Serializable holder for a custom fan mode's set points, which start from the
 * AsetekCoolerPoints.Custom preset whenever the object is constructed.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using System;

namespace CyvaVan.Core.Data
{
    [Serializable]
    public class AsetekCoolerCustomModeData
    {
        #region Constructor (1) 

        public AsetekCoolerCustomModeData()
        {
            Points = AsetekCoolerPoints.Custom;
        }

        #endregion Constructor 

        #region Properties (1) 

        public CoolerFanProfile.SetPoints Points { get; set; }
        #endregion Properties 
    }
}
