/*
 * Holds per-device state keyed by DeviceInstance. Add overwrites an existing entry instead of
 * throwing, and Get falls back to a default supplied by the caller.
 */
using System.Collections.Generic;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Utils
{
    public class CustomStateStorage<T> : Dictionary<DeviceInstance, T>
    {
        /// <summary>
        /// Declared with new, so the overwrite applies only when called through CustomStateStorage.
        /// Called through a Dictionary reference, the base Add still throws on a duplicate key.
        /// </summary>
        public new void Add(DeviceInstance instance, T state)
        {
            if(ContainsKey(instance))
            {
                this[instance] = state;
            }
            else 
            {
                base.Add(instance, state);
            }
        }

        public T Get(DeviceInstance instance, T defaultValue)
        {
            T state = defaultValue;
            if(ContainsKey(instance))
            {
                state = this[instance];
            }
            return state;
        }
    }
}
