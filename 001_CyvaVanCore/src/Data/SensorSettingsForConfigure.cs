/*
 * Serializable per-sensor record for the configure tab, holding the sensor's identifier, its order
 * and a layout position. The position is excluded from serialization.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Core.ViewModels.Sensors;
using System;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Core.ViewModels;
using GalaSoft.MvvmLight;

namespace CyvaVan.Core.Data
{
    [Serializable]
    public class SensorSettingsForConfigure
    {
        #region Properties (3) 

        /// <summary>
        /// field: targets the auto-property's backing field, so Position is not written out. After
        /// deserialization it holds its default value and must be set again.
        /// </summary>
        [field: NonSerialized]
        public ConfigurationTabSensorPosition Position { get; set; }

        public UniqueIdentifier UniqueId { get; set; }

        public int Order { get; set; }
        #endregion Properties 

        #region Methods (1) 

        public static SensorSettingsForConfigure CreateDefault(UniqueIdentifier uid)
        {
            return new SensorSettingsForConfigure()
            {
                UniqueId = uid,
                Position = new ConfigurationTabSensorPosition(),
                Order = -1
            };
        }

        #endregion Methods 
    }
}
