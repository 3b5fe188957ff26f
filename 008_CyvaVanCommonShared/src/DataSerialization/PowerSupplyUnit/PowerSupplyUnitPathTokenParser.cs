/*
 * Creates the one shared path-token parser for power supply units. Its digits are the two common
 * enums followed by the sensor, controller, fan mode and page address enums. Encoder and decoder
 * must share this exact order.
 */
using CyvaVan.Common.DevicesDefinitions.PowerSupplyUnit;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.PowerSupplyUnit
{
    public class PowerSupplyUnitPathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(PowerSupplyUnitSensorType),
            typeof(PowerSupplyUnitControllerType),
            typeof(PowerSupplyUnitFanModeType),
            typeof(PowerSupplyUnitPageAddress)
        };

        static PowerSupplyUnitPathTokenParser()
        {
            Instance = new PowerSupplyUnitPathTokenParser();
        }

        public static PowerSupplyUnitPathTokenParser Instance { get; private set; }

        private PowerSupplyUnitPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
