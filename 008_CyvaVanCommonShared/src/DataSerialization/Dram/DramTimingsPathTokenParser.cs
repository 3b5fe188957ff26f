/*
 * Creates the one shared path-token parser for memory timings. It adds a single timings enum after
 * the base class's two common enums, so each code holds three digits.
 */
using CyvaVan.Common.DevicesDefinitions.Dram;
using System;

namespace CyvaVan.Common.Shared.DataSerialization.Dram
{
    public class DramTimingsPathTokenParser : BaseDevicePathTokenParser
    {
        private static Type[] allTypes =
        {
            typeof(DramTimingsType)
        };

        static DramTimingsPathTokenParser()
        {
            Instance = new DramTimingsPathTokenParser();
        }

        public static DramTimingsPathTokenParser Instance { get; private set; }

        private DramTimingsPathTokenParser()
            : base(allTypes)
        {
        }
    }
}
