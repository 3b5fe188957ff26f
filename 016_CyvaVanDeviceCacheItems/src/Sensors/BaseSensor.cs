/*
 * Base for every sensor. It keeps the id and index fixed from construction and an alert flag set
 * from outside. Id and sensor-type are named JSON fields, while Index and InAlertState are not
 * serialised.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public abstract class BaseSensor
    {
        private readonly string id;
        private readonly int index;
        private string devicecapableid;

        protected BaseSensor(string id, int index)
        {
            this.id = id;
            this.devicecapableid = id;
            this.index = index;
        }

        [JsonProperty("sensor-type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public abstract SensorType SensorType { get; }

        [JsonProperty("id")]
        public string Id
        {
            get { return this.id; }
        }

        /// <summary>
        /// Starts equal to Id and may be replaced, as CueVirtualDevice does. It has no JSON
        /// attribute, so Json.NET's default naming applies to it.
        /// </summary>
        public string DeviceCapableId
        {
            get { return this.devicecapableid; }
            set { this.devicecapableid = value; }
        }

        [JsonIgnore]
        public int Index
        {
            get { return this.index; }
        }
        
        [JsonIgnore]
        public bool InAlertState { get; set; }
    }
}
