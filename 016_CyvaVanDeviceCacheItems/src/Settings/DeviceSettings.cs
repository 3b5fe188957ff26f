/*
 * Pairs one device with the list of sensor settings held for it.
 */
using System.Collections.Generic;
using CyvaVan.DeviceCache.Items.Devices;

namespace CyvaVan.DeviceCache.Items.Settings
{
    public class DeviceSettings
    {
        public BaseDevice Device { get; set; }
        public List<SensorSettingPair> Settings { get; set; }
    }
}
