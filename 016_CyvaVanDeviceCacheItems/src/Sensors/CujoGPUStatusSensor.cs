/*
 * Holds the latest CujoGPUStatus set through SetCurrentValue. JSON writes it through
 * StringEnumConverter, and GetSensorObjectValue returns the EnumMember text of the current member.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace CyvaVan.DeviceCache.Items.Sensors
{
    public class CujoGPUStatusSensor : BaseSensor, IOnlyValue<CujoGPUStatus>, IGetSensorObjectValue
    {
        public CujoGPUStatusSensor(string id, int index) : base(id, index)
        {
        }

        [JsonProperty("value")]
        [JsonConverter(typeof(StringEnumConverter))]
        public CujoGPUStatus Value { get; private set; }          

        public override SensorType SensorType
        {
            get { return SensorType.CujoGPUStatus; }
        }

        public void SetCurrentValue(CujoGPUStatus value)
        {
            Value = value;
        }

        // To enable sending of a string value
        public object GetSensorObjectValue()
        {
            return GetStringOfType(this.Value);
        }

        /// <summary>
        /// Reflects on the member whose name matches the value and returns the Value of its
        /// EnumMember attribute. A member without that attribute gives an empty string. A value
        /// that is not a defined member leaves memInfo empty, so memInfo[0] throws.
        /// </summary>
        private static string GetStringOfType(CujoGPUStatus enumVal)
        {
            var type = enumVal.GetType();
            var memInfo = type.GetMember(enumVal.ToString());
            var attributes = memInfo[0].GetCustomAttributes(typeof(EnumMemberAttribute), false);
            var attr = attributes.Length > 0 ? (EnumMemberAttribute)attributes[0] : null;
            if(attr != null)
            {
                return attr.Value;
            } else
            {
                return string.Empty;
            }
        }
    }
}
