using System;

namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    /// <summary>Useful extensions for ILimitedLifetimeObject interface.</summary>
    public static class LimitedLifetimeObjectExt
    {
        /// <summary>Lifetime in seconds.</summary>
        public const int LifetimeSecs = 5;

        /// <summary>Check is given object IS ALive.</summary>
        /// <param name="obj">Current object.</param>
        /// <returns>True - alive, False - dead.</returns>
        public static bool IsAlive(this ILimitedLifetimeObject obj)
        {
            // The lifetime check is inclusive, so an object whose limit equals the current local
            // time still counts as alive, and a null object always counts as dead.
            return obj != null && obj.LifeLimit >= DateTime.Now;
        }
    }
}
