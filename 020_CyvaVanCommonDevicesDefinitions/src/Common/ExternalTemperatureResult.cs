/*
 * Carries a temperature reading together with where it came from, either an external value or an
 * internal sensor index. The private constructor limits creation to the three factory methods.
 * Callers then turn the result into a two-byte payload whose layout depends on the source.
 */
using System;

namespace CyvaVan.Common.DevicesDefinitions.Common
{
    public class ExternalTemperatureResult
    {
        private ExternalTemperatureResult()
        {
        }

        public bool IsExternal { get; private set; }
        public byte Value { get; private set; }

        public byte InternalSensorIndex { get; private set; }

        /// <summary>
        /// The first byte is the flag, 1 or 0. The second is Value when external, else the sensor
        /// index. For example, CreateInternalSensor(40, 2) gives {0, 2}, so the value 40 is not
        /// sent.
        /// </summary>
        public byte[] ConvertToBytes()
        {
            return new byte[]
            {
                Convert.ToByte(IsExternal),
                Convert.ToByte(IsExternal ? Value : InternalSensorIndex)
            };
        }
        /// <summary>
        /// This layout always writes 0 as the first byte and then Value, whatever IsExternal says.
        /// </summary>
        public byte[] ConvertToBytesOnlyValue()
        {
            return new byte[]
            {
                0x00,
                Value
            };
        }
        public static ExternalTemperatureResult CreateExternalSensor(byte value)
        {
            return new ExternalTemperatureResult()
            {
                IsExternal = true,
                Value = value
            };
        }

        public static ExternalTemperatureResult CreateInternalSensor(byte value, byte internalSensor)
        {
            return new ExternalTemperatureResult()
            {
                IsExternal = false,
                Value = value,
                InternalSensorIndex = internalSensor
            };
        }

        /// <summary>
        /// Every field keeps its default, so ConvertToBytes yields {0, 0}.
        /// </summary>
        public static ExternalTemperatureResult CreateEmpty()
        {
            return new ExternalTemperatureResult();
        }
    }
}
