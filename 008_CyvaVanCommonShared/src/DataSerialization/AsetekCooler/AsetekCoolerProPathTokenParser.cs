/*
 * Creates the one shared path-token parser for this cooler model. It encodes the two common enums
 * first, then the sensor, command and fan-number enums, in the order the array lists them.
 */
using CyvaVan.Common.DevicesDefinitions.AsetekCooler;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.AsetekCooler
{
    public class AsetekCoolerProPathTokenParser : BaseDevicePathTokenParser
    {
        /// <summary>
        /// Each position here is a fixed digit of the encoded path code, so reordering, inserting
        /// or removing a type changes the meaning of every code already produced.
        /// </summary>
        private static Type[] allTypes =
        {
            typeof(AsetekCoolerProSensorType),
            typeof(AsetekCoolerProCommandType),
            typeof(AsetekCoolerProFanNumber)
        };

        static AsetekCoolerProPathTokenParser()
        {
            Instance = new AsetekCoolerProPathTokenParser();
        }

        public static AsetekCoolerProPathTokenParser Instance { get; private set; }

        private AsetekCoolerProPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
