/*
 * Binds the JSON keys device-id and path to the device to update and its path.
 */
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Firmware
{
    public class FirmwareUpdateSettings
    {
        [JsonProperty("device-id")]
        public string DeviceId { get; set; }

        [JsonProperty("path")]
        public string Path { get; set; }
    }
}
