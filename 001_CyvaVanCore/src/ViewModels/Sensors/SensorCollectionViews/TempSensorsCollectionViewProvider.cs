using System.ComponentModel;
using CyvaVan.Core.Data;
using CyvaVan.Core.Services;

namespace CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews
{
    /// <summary>
    /// Base implementation of collection view provider service
    /// to provide access to different collection view implementations
    /// </summary>
    public abstract class SensorCollectionViewProviderBase
    {
        #region WPF source

        /// <summary>
        /// Holds data source for collection views
        /// </summary>
        private readonly System.Windows.Data.CollectionViewSource collectionSource;

        #endregion

        #region Sensors collection predicate

        /// <summary>
        /// Gets functional filter for items in collection
        /// </summary>
        protected abstract bool Predicate(object s);

        #endregion

        /// <summary>
        /// Builds a WPF view over the shared sensor pool, so every provider filters and sorts the
        /// same live data without copying it.
        /// </summary>
        protected SensorCollectionViewProviderBase()
        {
            // create CollectionView
            collectionSource = new System.Windows.Data.CollectionViewSource
            {
                Source = SensorViewModelPool.Instance.Sensors.Data
            };

            // The filter is set from the base constructor, so derived overrides of Predicate run
            // before the derived constructor body; they must not depend on fields that constructor
            // sets.
            this.CollectionView.Filter = this.Predicate;
        }

        /// <summary>
        /// Gets actual collection view
        /// </summary>
        public System.ComponentModel.ICollectionView CollectionView
        {
            get { return this.collectionSource.View; }
        }

        protected void SetLogicalComparer()
        {
           // The cast assumes the view is a ListCollectionView; any other view type would make the
           // next line throw a null reference.
           var coll = this.CollectionView as System.Windows.Data.ListCollectionView;
           // CustomSort replaces any SortDescriptions on the view, so the comparer alone decides
           // the order.
           coll.CustomSort = new ViewModels.Comparers.SensorViewModelComparer();
           this.CollectionView.Refresh();
        }
    }
}
namespace CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews
{
    /// <summary>
    /// Shows only temperature sensors, ordered by the logical sensor comparer.
    /// </summary>
    public class TempSensorsCollectionViewProvider : SensorCollectionViewProviderBase
    {
        public TempSensorsCollectionViewProvider() : base()
        {
            SetLogicalComparer();
        }

        protected override bool Predicate(object s)
        {
            // Visibility is not checked here, so hidden temperature sensors are still listed.
            return s is TemperatureSensorViewModel;
        }
    }
}
