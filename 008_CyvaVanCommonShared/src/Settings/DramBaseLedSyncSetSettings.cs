/*
 * Abstract base for serializable DRAM LED sync settings: it holds the sensor list, speed, delay,
 * direction and sync flag that subclasses encode in ToBytes and copy into one unsynced setting per
 * sensor in Unsync.
 */
using System;
using System.Collections.Generic;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.DevicesDefinitions.Common;

namespace CyvaVan.Common.Shared.Settings
{
    [Serializable]
    public abstract class DramBaseLedSyncSetSettings
    {
        public List<SensorInstance> Sensors;

        protected DramBaseLedSyncSetSettings()
        {
            Sensors = new List<SensorInstance>();
            // Subclasses write Speed as a single byte, so values above 255 wrap.
            Speed = 10;
            IsSync = false;
        }

        public int Speed { get; set; }

        public DramLedSyncDelay LedSyncDelay { get; set; }

        public DramLedSpeedDirection LedSpeedDirection { get; set; }

        public bool IsSync { get; set; }

        public abstract byte[] ToBytes();

        public abstract IEnumerable<DramBaseLedSyncSetSettings> Unsync();
    }
}
