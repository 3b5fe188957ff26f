/*
 * Provides a composite key made of a device instance, an LED strip index and an LED group index,
 * with value equality. It also provides a dictionary keyed by it whose Add overwrites an existing
 * entry and whose Get falls back to a default supplied by the caller.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using System.Collections.Generic;

namespace CyvaVan.Module.ProDevices.Common
{
    public class LedGroupStateKey
    {
        public DeviceInstance DeviceInstance { get; set; }

        public int LedStripIndex { get; set; }
        public int LedGroupIndex { get; set; }

        public LedGroupStateKey( DeviceInstance deviceInstance, int ledStripIndex, int ledGroupIndex )
        {
            this.DeviceInstance = deviceInstance;
            this.LedStripIndex = ledStripIndex;
            this.LedGroupIndex = ledGroupIndex;
        }

        /// <summary>
        /// Compares all three parts, so two keys created separately for the same device, strip and
        /// group find the same dictionary entry.
        /// </summary>
        public static bool operator ==(LedGroupStateKey a, LedGroupStateKey b)
        {
            return a.DeviceInstance == b.DeviceInstance && a.LedStripIndex == b.LedStripIndex && a.LedGroupIndex == b.LedGroupIndex;
        }

        public static bool operator !=(LedGroupStateKey a, LedGroupStateKey b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is LedGroupStateKey && this == ((LedGroupStateKey)obj);
        }

        public override int GetHashCode()
        {
            // Equal keys give equal hashes, as the dictionary requires. Distinct keys may still
            // collide: strip 1 group 1 and strip 0 group 0 both reduce to the device hash, and
            // Equals then tells them apart.
            return DeviceInstance.GetHashCode() ^ LedStripIndex ^ LedGroupIndex;
        }
    }

    public class LedGroupStateStorage<T> : Dictionary<LedGroupStateKey, T>
    {
        /// <summary>
        /// Hides Dictionary.Add with new, so the overwrite applies only when called through a
        /// LedGroupStateStorage reference; through a Dictionary or IDictionary reference the base
        /// Add still throws on a duplicate key.
        /// </summary>
        public new void Add( LedGroupStateKey instance, T state )
        {
            if( ContainsKey( instance ) )
            {
                this[instance] = state;
            }
            else
            {
                base.Add( instance, state );
            }
        }

        /// <summary>
        /// Returns defaultValue when the key is absent, where the indexer would throw.
        /// </summary>
        public T Get( LedGroupStateKey instance, T defaultValue )
        {
            T ret = defaultValue;

            if( ContainsKey( instance ) )
            {
                ret = this[instance];
            }

            return ret;
        }
    }
}
