/*
 * Shows every visible FloatValueSensorViewModelBase from the shared sensor pool, ordered by
 * SensorViewModelComparer, which SetLogicalComparer installs as the view's custom sort before
 * refreshing it.
 */
using System;
using CyvaVan.Core.Data;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews
{
    /// <summary>
    /// Implements CollectionView provider for sensors
    /// of <see cref="FloatValueSensorViewModelBase"/> type
    /// </summary>
    public class FloatValueSensorsCollectionViewProvider : SensorCollectionViewProviderBase
    {
        public FloatValueSensorsCollectionViewProvider()
        {
            SetLogicalComparer();
        }

        protected override bool Predicate(object s)
        {
            return s is FloatValueSensorViewModelBase && ((FloatValueSensorViewModelBase)s).IsVisible;
        }
    }
}
