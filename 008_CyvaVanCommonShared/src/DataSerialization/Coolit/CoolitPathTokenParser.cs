/*
 * Creates the one shared path-token parser for this cooler family. Its codes combine the two
 * common enums with the sensor type, sensor address and controller type, in that digit order.
 */
using CyvaVan.Common.DevicesDefinitions.Coolit;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.Coolit
{
    public class CoolitPathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(CoolitSensorType),
            typeof(CoolitSensorAddress),
            typeof(CoolitControllerType)
        };

        static CoolitPathTokenParser()
        {
            Instance = new CoolitPathTokenParser();
        }

        public static CoolitPathTokenParser Instance { get; private set; }

        private CoolitPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
