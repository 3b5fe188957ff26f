/*
 * Notification action settings. FanAction holds an active flag and an integer value, and the file,
 * LED and shutdown actions extend it with a path, a color string and a timeout.
 */
using Newtonsoft.Json;

namespace CyvaVan.DeviceCache.Items.Settings.Notification
{
    public class FanAction
    {
        public FanAction()
        {
            Active = false;
            // Value stays int.MinValue until JSON or a caller sets it.
            Value = int.MinValue;
        }

        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("value")]
        public int Value { get; set; }

        /// <summary>
        /// Left out of both JSON and XML serialization, so it is runtime state only.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public bool Handled { get; set; }
    }

    public class FileAction : FanAction
    {
        [JsonProperty("path")]
        public string FileLocation { get; set; }
    }

    public class LedAction : FanAction
    {
        public LedAction()
        {
            // Starts as a hex color string, which JSON can replace.
            this.LedColor = "#ff0000";
        }

        [JsonProperty("color")]
        public string LedColor { get; set; }
    }

    public class ShutdownAction : FanAction
    {
        [JsonProperty("timeout")]
        public int Timeout { get; set; }
    }
}
