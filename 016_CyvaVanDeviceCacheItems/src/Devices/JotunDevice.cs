using System;

using CyvaVan.Common.DevicesDefinitions.ProDevices;
using CyvaVan.Common.Shared.Communication;
using CyvaVan.Common.Shared.DataSerialization.ProDevices;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.DeviceCache.Items.Sensors;
using CyvaVan.DeviceCache.Items.Settings;
using CyvaVan.DeviceCache.Items.Settings.Led;
using CyvaVan.DeviceCache.Items.Values;
using CyvaVan.Common.Shared.DataSerialization;

namespace CyvaVan.DeviceCache.Items.Devices
{
    /// <summary>Elmetec 1000D device</summary>
    public class JotunDevice : BaseProFanDevice
    {
        /// <summary>Initializes a new instance of the <see cref="JotunDevice"/> class.</summary>
        /// <param name="id">The device id.</param>
        /// <param name="communicationProvider">The communication provider.</param>
        public JotunDevice(string id, ICommunicationProvider communicationProvider) : base(id, communicationProvider)
        {
            // DeviceName is the display name for this device; the LED sensor gets its own settings
            // type, and every other sensor type uses the base fan-device mapping.
            DeviceName = "1000D";
        }

        /// <summary>Internals the get sensor settings.</summary>
        /// <param name="type">The sensor type.</param>
        /// <returns>Type for the sensor.</returns>
        protected override Type InternalGetSensorSettings(SensorType type)
        {
            // Only LED sensors get JotunLedSettings; fans and all other sensors keep whatever
            // settings type the base class returns.
            return type == SensorType.Led ? typeof(JotunLedSettings) : base.InternalGetSensorSettings(type);
        }
    }
}
