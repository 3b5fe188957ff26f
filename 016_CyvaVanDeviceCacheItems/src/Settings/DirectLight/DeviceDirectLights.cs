/*
 * Groups a device that supports direct light with its sensor-to-light pairs.
 */
using System.Collections.Generic;
using CyvaVan.DeviceCache.Items.Devices.Interfaces;

// ReSharper disable once CheckNamespace
namespace CyvaVan.DeviceCache.Items.Settings.DirectLight
{
    public class DeviceDirectLights
    {
        public IDirectLightSupported Device { get; set; }
        public List<SensorDirectLightPair> Settings { get; set; }
    }
}
