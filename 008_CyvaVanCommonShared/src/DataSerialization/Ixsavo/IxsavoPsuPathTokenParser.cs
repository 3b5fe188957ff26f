/*
 * Creates the one shared path-token parser for this power supply family. It adds one sensor enum
 * after the two common enums, so each code holds three digits.
 */
using CyvaVan.Common.DevicesDefinitions.Ixsavo;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.Ixsavo
{
    public class IxsavoPsuPathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
               {
            typeof(IxsavoPsuSensorType)
               };

        static IxsavoPsuPathTokenParser()
        {
            Instance = new IxsavoPsuPathTokenParser();
        }

        public static IxsavoPsuPathTokenParser Instance { get; private set; }

        private IxsavoPsuPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
