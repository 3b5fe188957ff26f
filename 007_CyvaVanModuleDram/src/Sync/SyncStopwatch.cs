/*
 * Gives a millisecond clock as the current time plus an offset. By default every instance counts
 * from when the type was first initialized. SetSyncOffset replaces the offset unless it is passed
 * long.MinValue, which leaves it unchanged.
 */
using CyvaVan.Common;
using System;

namespace CyvaVan.Module.Dram.Sync
{
    class SyncStopwatch
    {
        private static readonly long defaultOffset = -DateTimeExt.GetCurrentMilliseconds(DateTime.UtcNow);
        private long offset = defaultOffset;

        internal SyncStopwatch()
        {
        }

        public long ElapsedMilliseconds
        {
            get { return DateTimeExt.GetCurrentMilliseconds(DateTime.UtcNow) + offset; }
        }

        internal void SetSyncOffset(long offset)
        {
            if (offset != long.MinValue)
            {
                this.offset = offset;
            }
        }
    }
}
