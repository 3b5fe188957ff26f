/*
 * Narrows the shared sensor pool to visible float-valued sensors chosen for live graphing in the
 * app settings, ordered by SensorViewModelComparer. UpdateSettings rereads the selection and
 * reassigns the filter, which makes the view re-evaluate its items.
 */
using System;
using System.Linq;
using CyvaVan.Core.Data;
using CyvaVan.Core.Services;
using System.Collections.Generic;
using CyvaVan.Core.ViewModels.Interfaces;

namespace CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews
{
    /// <summary>
    /// Implements CollectionView provider for sensors
    /// for a realtime-graphing list of <see cref="FloatValueSensorViewModelBase"/> types.
    /// </summary>
    public class GraphingSensorsCollectionViewProvider : SensorCollectionViewProviderBase
    {
        private readonly IAppSettings settings;
        private List<SensorSettingsForLogging> graphingSensors;

        public GraphingSensorsCollectionViewProvider(IAppSettings appSettings)
        {
            this.settings = appSettings;
           
            SetLogicalComparer();
            UpdateSettings();
        }

        public void UpdateSettings()
        {
            // A null settings object or null list means no selection, and every visible float
            // sensor is shown; an empty list shows none.
            this.graphingSensors = settings != null ? settings.GraphingSensors : null;
            this.CollectionView.Filter = Predicate;
        }

        protected override bool Predicate(object s)
        {   
            // Matching compares each stored UniqueId with the sensor's unique identifier, so a
            // float sensor checked against a list must also be an IUniqueObject.
            bool enableChart = (s is FloatValueSensorViewModelBase) && ((FloatValueSensorViewModelBase)s).IsVisible &&
                   (graphingSensors == null || graphingSensors.Any(ss => ss.UniqueId.Equals(((IUniqueObject)s).GetUniqueIdentifier())));
            
            return enableChart;
        }
    }
}
