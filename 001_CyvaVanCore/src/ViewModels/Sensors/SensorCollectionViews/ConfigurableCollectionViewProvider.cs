/*
 * Provides collection views over the shared sensor pool for configuration screens. Only
 * temperature, fan-speed, LED color and LED strip group sensors pass, and only when they implement
 * IVisible and are visible. The canvas variant also sorts by the Order property in ascending
 * order.
 */
using System.ComponentModel;
using CyvaVan.Core.Data;
using CyvaVan.Core.Services;
using CyvaVan.Core.ViewModels.Interfaces;
using CyvaVan.Core.ViewModels.Sensors.Fans;

namespace CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews
{
    public class ConfigureCollectionViewProvider : SensorCollectionViewProviderBase
    {
        #region CollectionView provider

        protected override bool Predicate(object s)
        {
            if (s is TemperatureSensorViewModel
                || s is FanSpeedSensorViewModel
                || s is LedColorSensorViewModelBase
                || s is LedStripGroupViewModel
                || s is JotunLedStripGroupViewModel
                || s is CrystalLedStripGroupViewModel)
            {
                // A listed type that does not implement IVisible is excluded.
                if (s is IVisible)
                {
                    return ((IVisible)s).IsVisible;
                }

                return false;
            }

            return false;
        }
        #endregion
    }

    public class ConfigureCanvasCollectionViewProvider : ConfigureCollectionViewProvider
    {
        public ConfigureCanvasCollectionViewProvider()
        {
            this.CollectionView.SortDescriptions.Add(new SortDescription("Order", ListSortDirection.Ascending));
        }
    }
}
