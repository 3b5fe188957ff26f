/*
 * Holds an LED cycle setting: a mode, a ushort rate, and a first and last index, as plain
 * properties.
 */
using CyvaVan.Module.PlatinumDevices.Common.Enums;

namespace CyvaVan.Module.PlatinumDevices.Common.Settings.Entity
{
    internal class LedCycleSettings
    {
        public LedCycleMode Mode { get; set; }

        public ushort Rate { get; set; }

        public byte FirstIndex { get; set; }

        public byte LastIndex { get; set; }
    }
}
