/*
 * Hands out one general store built at construction and caches a single profile store for the last
 * requested guid. All profile stores wrap the same profile collection, so building one re-points
 * that collection at the guid's ".config" file. UpdateConfig reloads the general store and drops
 * the cached profile store, so the next request rebuilds it even for the same guid.
 */
using System;

namespace CyvaVan.Common.Shared.Settings
{
    public class KeyValueStoreFactory : IKeyValueStoreFactory
    {
        private const string ConfigExt = ".config";
        private readonly IKeyValueStore store;
        private readonly ISettingsCollection profileCollection;
        private IKeyValueStore profileStore;
        private String currentGuid;
        private object locker = new object();

        public KeyValueStoreFactory(ISettingsCollection general, ISettingsCollection profile)
        {
            store = new AppSettingsStore(general);
            profileCollection = profile;
        }

        public IKeyValueStore GetGeneralStore()
        {
            return store;
        }

        public IKeyValueStore GetProfileStore(String guid)
        {
            lock (locker)
            {
                // A null guid means no profile and returns the general store.
                if (guid == null)
                {
                    return GetGeneralStore();
                }

                if (guid == currentGuid && profileStore != null)
                {
                    return profileStore;
                }
                currentGuid = guid;

                profileStore = new AppSettingsStore(profileCollection, currentGuid + ConfigExt);

                profileStore.UpdateConfig();
                
                return profileStore;
            }
        }

        public void UpdateConfig()
        {
            lock (locker)
            {
                store.UpdateConfig();
                profileStore = null;
            }
        }
    }
}
