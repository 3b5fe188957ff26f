/*
 * Rate-limits UI updates. Setting Timestamp is accepted only when IsEnabled is true and the new
 * value is more than one second after the stored one, and then IsAllowed is set. A rejected value
 * changes nothing, and nothing here sets IsAllowed back to false.
 */
using System;

namespace CyvaVan.Module.Dram.Sync
{
    public class DramUISyncHelper
    {
        public bool IsEnabled { get; set; }
        public bool IsAllowed { get; set; }

        /// <summary>
        /// The timestamp starts at DateTime's default, so the first enabled set with any real time
        /// passes.
        /// </summary>
        protected DateTime timestamp = new DateTime();
        protected TimeSpan DefaultTimestampResoulution = TimeSpan.FromMilliseconds(1000);
        public DateTime Timestamp
        {
            get => timestamp;
            set
            {
                if (IsEnabled && value.Subtract(this.timestamp) > DefaultTimestampResoulution)
                {
                    this.timestamp = value;
                    IsAllowed = true;
                }
            }
        }

        public DramUISyncHelper(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }
}
