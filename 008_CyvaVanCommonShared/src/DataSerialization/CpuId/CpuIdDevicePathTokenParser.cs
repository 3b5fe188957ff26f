/*
 * Creates the one shared path-token parser for CpuId devices. Its digits are the two common enums,
 * then the device type and the sensor type. GpuSerializationHelper builds its data with this
 * parser.
 */
using CyvaVan.Common.DevicesDefinitions.CpuId;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.CpuId
{
    public class CpuIdDevicePathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(CpuIdDeviceType),
            typeof(CpuIdDeviceSensorType)
        };

        static CpuIdDevicePathTokenParser()
        {
            Instance = new CpuIdDevicePathTokenParser();
        }

        public static CpuIdDevicePathTokenParser Instance { get; private set; }

        private CpuIdDevicePathTokenParser()
            : base(allTypes)
        {
        }
    }
}
