namespace CyvaVan.Core.Utils
{
    using System.Collections.ObjectModel;

    public static class CollectionExtensions
    {
        /// <summary>
        /// Empties the collection one item at a time, so observers see a Remove for each item
        /// rather than a Reset (SyncedWithPoolSensorCollection does not accept a Reset).
        /// </summary>
        public static void ClearAll<T>(this ObservableCollection<T> collection)
        {
            while (collection.Count > 0)
            {
                collection.RemoveAt(collection.Count - 1);
            }
        }
    }
}
