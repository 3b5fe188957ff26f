/*
 * Remembers the last value sent for each LED strip or fan index so that callers can skip repeated
 * commands. Each CanSet method returns true when the index is unseen or its value differs, and in
 * that case it already stores the new value. Calling it is therefore not a pure query: a second
 * identical call returns false. Clear forgets all entries, so the next call for every index
 * returns true again.
 */
using System.Collections.Generic;
using System.Linq;
using CyvaVan.Common.DevicesDefinitions.ProDevices.Enums;
using CyvaVan.Common.Shared.Settings;
using CyvaVan.Common.Shared.Settings.Led;
using CyvaVan.Common.Shared.Utils;

namespace CyvaVan.Module.ProDevices.Common.CommandsCache
{
    internal class ProDeviceCommandsCache
    {
        private Dictionary<ProDeviceLedStripIndexType, byte> brightness = new Dictionary<ProDeviceLedStripIndexType, byte>();
        private Dictionary<ProDeviceLedStripIndexType, LedStripMode> portTypes = new Dictionary<ProDeviceLedStripIndexType, LedStripMode>();
        private Dictionary<ProDeviceLedStripIndexType, ProDeviceLedMode> ledModes = new Dictionary<ProDeviceLedStripIndexType, ProDeviceLedMode>();
        private Dictionary<ProDeviceFanIndexType, byte[]> fans = new Dictionary<ProDeviceFanIndexType, byte[]>();

        /// <summary>
        /// Example: setting a mode for a strip returns true, the same mode again returns false, and
        /// a different mode returns true.
        /// </summary>
        public bool CanSetPortType(ProDeviceLedStripIndexType index, LedStripMode value)
        {
            if (!portTypes.ContainsKey(index) || portTypes[index] != value)
            {
                portTypes[index] = value;
                return true;
            }

            return false;
        }

        public bool CanSetLedMode(ProDeviceLedStripIndexType index, ProDeviceLedMode value)
        {
            if (!ledModes.ContainsKey(index) || ledModes[index] != value)
            {
                ledModes[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: 50 returns true, 50 again returns false, then 60 returns true and replaces the
        /// stored 50.
        /// </summary>
        public bool CanSetBrightness(ProDeviceLedStripIndexType index, byte value)
        {
            if (!brightness.ContainsKey(index) || brightness[index] != value)
            {
                brightness[index] = value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fan data is compared by content rather than by reference. Null data always returns false
        /// and leaves the cache unchanged. The caller's array itself is stored, so later changes to
        /// that array also change the cached value.
        /// </summary>
        public bool CanSetFan(ProDeviceFanIndexType index, byte[] data)
        {
            if (data != null)
            {
                if (!fans.ContainsKey(index) || !fans[index].SequenceEqual(data))
                {
                    fans[index] = data;
                    return true;
                }
            }

            return false;
        }

        public void Clear()
        {
            brightness.Clear();
            portTypes.Clear();
            ledModes.Clear();
            fans.Clear();
        }
    }
}
