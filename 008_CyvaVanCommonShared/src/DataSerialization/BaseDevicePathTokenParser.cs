/*
 * Packs one value from each of an ordered list of enum types into a single long path code, and
 * unpacks it again. Each type is one digit of a mixed-radix number whose base is that enum's value
 * count. The list always starts with DeviceAliveStatus and ExternalTemperatureSetting, followed by
 * the types a derived parser passes in. CreateToken encodes into a DevicePathToken and
 * GetEnumValue decodes its PathCode. Both sides must use parsers with the same type list, or the
 * indexes are read from the wrong digits.
 */
using CyvaVan.Common.DevicesDefinitions.Common;
using CyvaVan.Common.Shared.DevicesData;
using CyvaVan.Common.Shared.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyvaVan.Common.Shared.DataSerialization
{
    public class BaseDevicePathTokenParser
    {
        /// <summary>
        /// This shared parser holds only the two common types and is returned by
        /// DevicesStatusParserInstance.
        /// </summary>
        private static BaseDevicePathTokenParser devicesStatusParserInstance = new BaseDevicePathTokenParser(Enumerable.Empty<Type>());

        private readonly List<Type> allTypes;

        /// <summary>
        /// Value counts per type, in the same order as allTypes. These are the radixes used by both
        /// encoding and decoding.
        /// </summary>
        private readonly List<int> allEnumsCounts;

        public BaseDevicePathTokenParser(IEnumerable<Type> types)
        {
            var deviceStatusType = typeof(DeviceAliveStatus);
            var externalTemperatureSettingType = typeof(ExternalTemperatureSetting);
            allTypes = new List<Type>() { deviceStatusType, externalTemperatureSettingType };
            allTypes.AddRange(types);
            allEnumsCounts = allTypes.Select(t => Enum.GetValues(t).Length).ToList();
        }

        /// <summary>
        /// Returns a new parser on every call with only the two common types, unlike the shared
        /// DevicesStatusParserInstance.
        /// </summary>
        public static BaseDevicePathTokenParser GetBaseInstance()
        {
            return new BaseDevicePathTokenParser(new List<Type>());
        }

        public static BaseDevicePathTokenParser DevicesStatusParserInstance
        {
            get
            {
                return devicesStatusParserInstance;
            }
        }

        public Type[] AllTypes
        {
            get { return allTypes.ToArray(); }
        }

        public T GetEnumValue<T>(DevicePathToken token)
            where T : struct, IConvertible
        {
            var type = typeof(T);
            return (T)((object)GetEnumValue(token, type));
        }

        public Enum GetEnumValue(DevicePathToken token, Type type)
        {
            var typeIndex = allTypes.IndexOf(type);
            var indexs = DecodeIndexes(token.PathCode);
            var enumIndex = indexs.Length > typeIndex ? indexs[typeIndex] : 0;
            var values = Enum.GetValues(type);
            // The decoded digit is a position in the array returned by Enum.GetValues, not the
            // enum's numeric value.
            var value = values.GetValue(enumIndex);
            var result = value as Enum;
            return result;
        }

        public DevicePathToken CreateToken(params Enum[] values)
        {
            var indexes = new int[allTypes.Count];
            for (var i = 0; i < allTypes.Count; i++)
            {
                var currentType = allTypes[i];
                // Only the first argument of each type is used. A type with no matching argument
                // is encoded as index 0, its first value in Enum.GetValues order.
                var currentValue = values.FirstOrDefault(en => en.GetType() == currentType);
                indexes[i] = currentValue != null ? currentType.GetEnumValues().OfType<Enum>().ToList().IndexOf(currentValue) : 0;
            }

		        var encode = EncodeIndexes(indexes);
            return new DevicePathToken(encode);
        }

        /// <summary>
        /// Example with counts [2, 3, 4] and indexes [1, 2, 3]: 1*1 + 2*2 + 3*6 = 23. The first
        /// type is the least significant digit.
        /// </summary>
        private long EncodeIndexes(int[] indexs)
        {
            long result = 0;
            long factor = 1;
            for (var i = 0; i < indexs.Length; i++)
            {
                result += factor * indexs[i];
                factor *= allEnumsCounts[i];
            }

            return result;
        }

        /// <summary>
        /// Reverses EncodeIndexes. With counts [2, 3, 4], 23 gives 23%2=1, then 11%3=2, then 3%4=3,
        /// which is [1, 2, 3].
        /// </summary>
        private int[] DecodeIndexes(long encodedData)
        {
            var current = encodedData;
            var result = new int[allTypes.Count];
            for (var i = 0; i < result.Length; i++)
            {
                var factor = allEnumsCounts[i];
                result[i] = (int)(current % factor);
                current /= factor;
            }

            return result;
        }
    }
}
