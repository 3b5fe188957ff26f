/*
 * Keeps the latest batch of device data given to Visit and hands out copies of it. One lock guards
 * both the write and the read, so a reader never sees the list while it is being replaced.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Settings.CachedSettings;

namespace CyvaVan.Service.DisplayAdapter
{
    public class CacheVisitor : ISensorVisitor
    {
        #region Fields

        private readonly object locker = new object();

        private List<DeviceCommunicationData> cachedInfo;

        #endregion

        #region Properties

        public IReadableSettings Settings { get; }

        #endregion

        #region Public methods

        public void Visit(DeviceCommunicationData[] communicationData)
        {
            lock (locker)
            {
                // ToList copies the incoming array, so later changes the caller makes to that
                // array do not reach the cache.
                cachedInfo = communicationData.ToList();
            }
        }

        public DeviceCommunicationData[] GetCachedInfo()
        {
            lock (locker)
            {
                // Before the first Visit the cache is null, so callers get an empty array instead
                // of null.
                return cachedInfo != null ? cachedInfo.ToArray() : new DeviceCommunicationData[0];
            }
        }

        #endregion
    }
}
