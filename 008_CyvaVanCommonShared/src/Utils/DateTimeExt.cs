using System;

namespace CyvaVan.Common
{
    public static class DateTimeExt
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC; used as a timestamp shared between processes.
        /// </summary>
        public static long GetCurrentMilliseconds(this DateTime time)
        {
            return (long)(time.ToUniversalTime() - Epoch).TotalMilliseconds;
        }
    }
}
