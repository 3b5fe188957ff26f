/*
 * Serializable pairing of a sensor identifier with a title for logging. Instances compare by
 * identifier alone, and the title plays no part.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.Settings.CachedSettings;
using CyvaVan.Common.Shared.Utils;
using CyvaVan.Core.ViewModels;
using CyvaVan.Core.ViewModels.Sensors;
using GalaSoft.MvvmLight;
using System;
using System.IO.Compression;

namespace CyvaVan.Core.Data
{
    [Serializable]
    public class SensorSettingsForLogging
    {
        #region Properties (2) 

        public UniqueIdentifier UniqueId { get; set; }
        public string Title { get; set; }

        #endregion Properties 

        #region Methods (1) 

        /// <summary>
        /// A null other returns -1, so this instance sorts before null; otherwise the result is
        /// UniqueId's own comparison.
        /// </summary>
        public int CompareTo(SensorSettingsForLogging other)
        {
            if (other == null)
            {
                return -1;
            }

            return UniqueId.CompareTo(other.UniqueId);
        }

        #endregion Methods 
    }
}
