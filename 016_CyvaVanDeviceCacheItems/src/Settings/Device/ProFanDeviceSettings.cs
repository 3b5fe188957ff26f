/*
 * Wraps the six-port fan-type object for a device. A new instance has FanTypesSettings null and
 * fails Verify until FillDefault or deserialization supplies one.
 */
using System;
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings.Device
{
    [Serializable]
    public class ProFanDeviceSettings : BaseSettings
    {
        [JsonProperty("fan-types")]
        public ProFanDeviceFanTypeSettings FanTypesSettings { get; set; }

        public override bool FillDefault()
        {
            FanTypesSettings = new ProFanDeviceFanTypeSettings();

            return true;
        }

        public override bool Verify()
        {
            return FanTypesSettings != null;
        }
    }
}
