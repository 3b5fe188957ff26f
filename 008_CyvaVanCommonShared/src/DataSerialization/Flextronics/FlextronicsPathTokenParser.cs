/*
 * Creates the one shared path-token parser for this power device family. Its digits are the two
 * common enums followed by five types: sensor, controller, page, 12V output index and temperature.
 * Their order fixes each digit's position in the encoded code.
 */
using CyvaVan.Common.DevicesDefinitions.Zalvivo;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.Flextronics
{
    public class FlextronicsPathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(FlextronicsSensorType),
            typeof(FlextronicsControllerType),
            typeof(FlextronicsPageType),
            typeof(FlextronicsOutput12VIndexType),
            typeof(FlextronicsTemperatureType)
        };

        static FlextronicsPathTokenParser()
        {
            Instance = new FlextronicsPathTokenParser();
        }

        public static FlextronicsPathTokenParser Instance { get; private set; }
        
        private FlextronicsPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
