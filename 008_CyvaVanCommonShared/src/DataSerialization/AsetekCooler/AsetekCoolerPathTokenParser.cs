/*
 * Creates the one shared path-token parser for this cooler. Its digit order is the base class's
 * two common enums, then the sensor enum, then the controller enum. The private constructor makes
 * Instance the only object.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.AsetekCooler
{
    public class AsetekCoolerPathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(AsetekCoolerSensorType),
            typeof(AsetekCoolerControllerType)
        };

        static AsetekCoolerPathTokenParser()
        {
            Instance = new AsetekCoolerPathTokenParser();
        }

        public static AsetekCoolerPathTokenParser Instance { get; private set; }

        private AsetekCoolerPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
