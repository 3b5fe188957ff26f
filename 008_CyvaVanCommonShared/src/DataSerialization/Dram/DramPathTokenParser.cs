/*
 * Creates the one shared path-token parser for memory devices. It combines the two common enums
 * with the sensor, controller and LED enums, in that digit order.
 */
using CyvaVan.Common.DevicesDefinitions.Dram;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.Dram
{
    public class DramPathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(DramSensorType),
            typeof(DramControllerType),
            typeof(DramLedType)
        };

        static DramPathTokenParser()
        {
            Instance = new DramPathTokenParser();
        }

        public static DramPathTokenParser Instance { get; private set; }

        private DramPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
