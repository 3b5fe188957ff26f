using System;

namespace CyvaVan.Core.ViewModels.Sensors.SensorCollectionViews
{
    /// <summary>
    /// Covers different filters for CollectionView
    /// </summary>
    public class CollectionViewFilter
    {
        #region Predicates

        /// <summary>
        /// Filter elements by certain type
        /// </summary>
        /// <typeparam name="TItem">The type of filtering element</typeparam>
        public static Predicate<object> ByType<TItem>()
        {
            // Matches derived types too, and returns false for null.
            return s => s is TItem;
        }

        #endregion
    }
}
