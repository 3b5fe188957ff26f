/*
 * Keeps a shared sensor pool in step with an observable list of sensor view models. Adding items
 * registers them with SensorViewModelPool, and removing items unregisters them. A bare Clear is
 * refused because it would leave the pool out of step.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using CyvaVan.Core.ViewModels.Sensors;

namespace CyvaVan.Core.Utils
{
    /// <summary>
    /// The collection is exposed for direct editing, so every Add or Remove goes through the
    /// handler. Replace and Move events pass through without touching the pool.
    /// </summary>
    public class SyncedWithPoolSensorCollection<T>
        where T : ISensorViewModel
    {
        /// <summary>
        /// Created at field initialisation and never reassigned, so the single handler attached in
        /// the constructor covers its whole life.
        /// </summary>
        private ObservableCollection<T> collection = new ObservableCollection<T>();

        public SyncedWithPoolSensorCollection()
        {
            collection.CollectionChanged += Collection_CollectionChanged;
        }

        public ObservableCollection<T> Collection { get { return collection; } }

        private void Collection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // NewItems can hold several items, and each one that is an ISensorViewModel is
                // registered.
                foreach (var newSensor in e.NewItems.OfType<ISensorViewModel>())
                {
                    SensorViewModelPool.Instance.RegisterSensor(newSensor);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var newSensor in e.OldItems.OfType<ISensorViewModel>())
                {
                    SensorViewModelPool.Instance.UnregisterSensor(newSensor);
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Reset && (e.OldItems == null && e.NewItems == null))
            {
                // Clear raises Reset with neither OldItems nor NewItems, so the handler cannot
                // tell which sensors left. Throwing here stops them from staying registered in the
                // pool.
                throw new System.Exception("DO NOT use clear in this situation. Use ClearAll extension method");
            }
        }
    }
}
