/*
 * Holds the latest BatteryStatus set through SetCurrentValue. The value is exposed two ways: as a
 * string-converted JSON value, and through GetSensorObjectValue as the member's EnumMember text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public class BatteryStatusSensor : BaseSensor, IOnlyValue<BatteryStatus>, IGetSensorObjectValue
    {
        public BatteryStatusSensor(string id, int index) : base(id, index)
        {

        }

        [JsonProperty("value")]
        [JsonConverter(typeof(StringEnumConverter))]
        public BatteryStatus Value { get; private set; }

        public override SensorType SensorType
        {
            get { return SensorType.BatteryStatus; }
        }

        public void SetCurrentValue(BatteryStatus value)
        {
            Value = value;
        }

        // To enable sending of a string value
        public object GetSensorObjectValue()
        {
            return GetStringOfType(this.Value);
        }

        /// <summary>
        /// Finds the enum member by its name and returns its EnumMember Value, or an empty string
        /// when the member has no such attribute. The value must be a defined single member. An
        /// undefined number's ToString gives digits, GetMember then finds nothing, and indexing
        /// memInfo[0] throws.
        /// </summary>
        private static string GetStringOfType(BatteryStatus enumVal)
        {
            var type = enumVal.GetType();
            var memInfo = type.GetMember(enumVal.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(EnumMemberAttribute), false);
            var attr = attributes.Length > 0 ? (EnumMemberAttribute)attributes[0] : null;
            if (attr != null)
            {
                return attr.Value;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
