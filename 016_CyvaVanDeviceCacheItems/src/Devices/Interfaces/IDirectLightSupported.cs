/*
 * Capability contract for devices that take a list of sensor and direct-light pairs, and that
 * expose a Type and a flag reporting whether they are in direct mode now.
 */
namespace CyvaVan.DeviceCache.Items.Devices.Interfaces
{
    using System;
    using System.Collections.Generic;

    using CyvaVan.DeviceCache.Items.Settings.DirectLight;

    public interface IDirectLightSupported
    {
        void SetDirectLight(List<SensorDirectLightPair> directLights);
        
        Type DirectLightType { get; }
        
        bool IsInDirectNow { get; }
    }
}
